/*
 * Delays or fails method calls by name after they run, based on a "Stall.xml" file in the current
 * working directory. On each call, AfterInvoke reloads the entry list only when the file's write
 * time has changed. For each entry matching the method name, it may sleep two minutes or throw. If
 * the file is missing, a default file with one entry is written and nothing is stalled on that
 * call.
 */
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Threading;
using System.Xml.Serialization;
using TorveNor.AOP;

namespace TorveNor.Utilities.AOP.Impl
{
	public class StallMethodData
	{

		/// <summary>
		/// Defaults for a new entry: the placeholder name "MethodName", a stall chance of 100, and
		/// sleeping rather than throwing.
		/// </summary>
		private string methodName = "MethodName";
		public string MethodName
		{
			get { return methodName; }
			set { this.methodName = value; }
		}
		private bool throwException = false;
		public bool ThrowException
		{
			get { return throwException; }
			set { this.throwException = value; }
		}
		private int percentageToStall = 100;
		public int PercentageToStall
		{
			get { return percentageToStall; }
			set { this.percentageToStall = value; }
		}
	}

	public class StallMethodAttribute
	{
		/// <summary>
		/// Static, so the parsed list and its file timestamp are shared by every call in the
		/// process.
		/// </summary>
		private static StallMethodData[] methods;
		private static DateTime fileDateTime;

		public static void AfterInvoke(AspectMethodAttribute.AfterInvokeData afterInvokeData)
		{
			if (File.Exists("Stall.xml"))
			{
				if (File.GetLastWriteTime("Stall.xml") != fileDateTime)
				{
					XmlSerializer xmlSerializer= XmlSerializerFactory.GetSerializerForType(typeof(StallMethodData[]));
					FileStream stream = File.OpenRead("Stall.xml");
					methods = (StallMethodData[]) xmlSerializer.Deserialize(stream);
					stream.Close();

					fileDateTime = File.GetLastWriteTime("Stall.xml");
				}

				if (methods != null)
				{
					foreach (StallMethodData methodData in methods)
					{
						if (methodData.MethodName != null && methodData.MethodName.Equals(afterInvokeData.MethodName))
						{
							Random random = new Random();
							// The draw is 0 to 99 and an entry fires when PercentageToStall >=
							// draw. 100 always fires, 50 fires on draws 0–50 (51 in 100), and 0
							// fires only on a draw of 0.
							int value = random.Next(100);

							if (methodData.PercentageToStall >= value)
							{
								if (methodData.ThrowException)
								{
									throw new LoggedException("Stall exception");
								}
								else
								{
									// The sleep is fixed at two minutes and blocks the calling
									// thread.
									Thread.Sleep(new TimeSpan(0,2,0));
								}
							}
						}
					}
				}
			}
			else
			{
				//Write a default file
				XmlSerializer xmlSerializer= XmlSerializerFactory.GetSerializerForType(typeof(StallMethodData[]));
				TextWriter stream = new StreamWriter("Stall.xml");

				StallMethodData data = new StallMethodData();
				// The default entry's MethodName is the placeholder "MethodName", so it matches
				// only a method with that exact name until the file is edited.
				xmlSerializer.Serialize(stream, new StallMethodData[] { data });

				stream.Close();
			}
		}

	}
}
