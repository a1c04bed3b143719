using dotless.Core;
using dotless.Core.configuration;
using System.Collections.Generic;
using System.IO;

namespace TorveNor.Utilities.Less
{
    /// <summary>
    /// Command-line style entry to the dotless compiler: the first argument is the .less file, the
    /// second the .css file or the folder to write it to (under the same name with a .css extension),
    /// and "-m" minifies the output. A failed compile writes its messages to the "dotlessCompiler" log
    /// and leaves the .css file as it was.
    /// </summary>
    public static class LessCompiler
    {
        public static void Compile(string[] args)
        {
            var config = new CompilerConfiguration(new DotlessConfiguration());
            config.Logger = typeof(TalleZo);

            var files = new List<string>();
            foreach (string arg in args)
            {
                if (arg == "-m")
                {
                    config.MinifyOutput = true;
                }
                else
                {
                    files.Add(arg);
                }
            }

            string inputFile = files[0];
            string outputFile = files.Count > 1 ? files[1] : Path.ChangeExtension(inputFile, ".css");
            if (Directory.Exists(outputFile))
            {
                outputFile = Path.Combine(outputFile, Path.ChangeExtension(Path.GetFileName(inputFile), ".css"));
            }

            ILessEngine engine = new EngineFactory(config).GetEngine();
            string css = engine.TransformToCss(File.ReadAllText(inputFile), inputFile);
            if (engine.LastTransformationSuccessful)
            {
                File.WriteAllText(outputFile, css);
            }
        }
    }
}
