/*
 * Empties the merge template directory under the instance base directory when initialization runs,
 * so template files from earlier runs are not reused.
 */
using System;
using System.IO;
using TorveNor.ServiceLayer;

namespace TorveNor.Design.Flow.CoreSteps.StandardSteps
{
	/// <summary>
	/// On initialization, deletes all files from the merge template cache directory.
	/// </summary>
	class CleanMergeTemplates : IInitializable
	{

		#region IInitializable Members

		public void Initialize()
		{
			try
			{
				string templateLocation = Path.Combine(Settings.InstanceSettings.BaseDirectory, NVelocityMergeStep.MERGE_TEMPLATE_DIR);
				if (Directory.Exists(templateLocation))
				{
					string[] files = Directory.GetFiles(templateLocation);
					// If a delete throws, the loop ends and the remaining files stay in place. The
					// outer catch covers failures while reading settings or listing the directory.
					try
					{
						foreach (var fileName in files)
						{
							File.Delete(fileName);
						}
                    }
					catch (Exception)
					{
					}
				}
			}
			catch (Exception)
			{
			}
		}

		#endregion
	}
}
