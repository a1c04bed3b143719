/*
 * Works in two steps: get an image key from an id and a Type, then the image bytes by that key.
 */
using System;

namespace TorveNor.ServiceLayer
{
	public interface IPlatformImageFetcher
	{
		string GetPlatformImageKey(string id, Type type);
		byte[] GetPlatformImage(string key);
	}
}
