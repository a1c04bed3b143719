/*
 * Renders NVelocity templates stored as embedded resources into strings. Each resource is first
 * copied to a file in the system temp folder, and the file's bare name is cached per resource
 * name. A single lazily created engine loads templates from that folder by name, and loaded
 * templates are cached by that name. Rendering is serialized by a lock and always adds a "helper"
 * object to the caller's context. Both caches are keyed without the assembly, so the first
 * assembly to supply a resource name decides which file later calls get.
 */
using System;
using System.IO;
using System.Collections;
using NVelocity.App;
using NVelocity;
using NVelocity.Runtime;
using NVelocity.Runtime.Log;
using System.Text;
using System.Reflection;
using TorveNor.Utilities.Data;
using NVelocity.Context;

namespace TorveNor.Utilities
{
    public class TemplateGenerator
    {
        /// <summary>
        /// Maps each resource name to the bare name of its temp file.
        /// </summary>
        static private Hashtable codeFileMapping = new Hashtable();

        /// <summary>
        /// Holds loaded templates keyed by temp file name; GetCodeFromTemplateTempFile fills it.
        /// </summary>
        static private UpdatableCache<NVelocity.Template> templates = new UpdatableCache<Template>();

        static private VelocityEngine engine = null;

        static private Object lockObject = new object();

        /// <summary>
        /// Looks the resource up in the assembly containing this class, and a null context throws
        /// ArgumentException. A cached template renders directly; otherwise it is loaded from the
        /// temp file first.
        /// </summary>
        public static String GetCodeFromTemplate(VelocityContext context, String metadataName)
        {
            if (context == null)
            {
                throw new ArgumentException("context cannot be NULL");
            }
            
            String templateName = ExtractFile(metadataName, Assembly.GetExecutingAssembly());
            if (templates.ContainsKey(templateName))
            {
                return GetCodeFromTemplate(context, templates[templateName]);
            }
            else {
                return GetCodeFromTemplateTempFile(context, templateName);
            }
        }


        public static String GetCodeFromTemplateForCallingAssembly(VelocityContext context, String metadataName)
        {
            if (context == null)
            {
                throw new ArgumentException("context cannot be NULL");
            }

            // GetCallingAssembly names the assembly of the method that called this one, so callers
            // can render templates embedded in their own assembly.
            String templateName = ExtractFile(metadataName, Assembly.GetCallingAssembly());
            if (templates.ContainsKey(templateName))
            {
                return GetCodeFromTemplate(context, templates[templateName]);
            }
            else
            {
                return GetCodeFromTemplateTempFile(context, templateName);
            }
        }

        public static String GetCodeFromTemplateTempFile(VelocityContext context, String templateName)
        {

            // The engine is built on first use only. Its logging goes to a null log system and its
            // file loader points at the temp folder, which is why bare names from ExtractFile
            // resolve.
            VelocityEngine engineToUse = null;
            //create the engine
            if (engine == null)
            {
                engineToUse = new VelocityEngine();
                //set up the engine
                engineToUse.SetProperty("runtime.log.logsystem.class", typeof(NullLogSystem).FullName);

                //where are the temp dirs
                engineToUse.SetProperty("file.resource.loader.path", Path.GetTempPath());

                //go
                engineToUse.Init();

                engine = engineToUse;
            }else {
                engineToUse = engine;
            }
            //does template exist?
            if (!File.Exists(Path.Combine(Path.GetTempPath(), templateName)))
            {
                throw new LoggedException("template not located " + Path.Combine(Path.GetTempPath(), templateName));
            }

            //get the template
            Template template = engineToUse.GetTemplate(templateName);

            // The template is cached so later requests for the same name skip loading.
            templates[templateName] = template;

            //generate the code
            return GetCodeFromTemplate(context, template);
        }

        /// <summary>
        /// A null template renders nothing and returns an empty string. The "helper" key replaces
        /// any value the caller put there.
        /// </summary>
        private static String GetCodeFromTemplate(VelocityContext context, NVelocity.Template template)
        {
            lock (lockObject)
            {
                StringBuilder builder = new StringBuilder();
                StringWriter sw = new StringWriter(builder);

                if (template != null)
                {
                    // this is an attempt to make moving callers over to GeneratorHelper easier
                    context.Put("helper", new GeneratorHelper());

                    //render the template
                    template.Merge(context, sw);
                }

                sw.Close();
                return builder.ToString();
            }
        }

        public static String ExtractFile(String metadataName)
        {
            return ExtractFile(metadataName, Assembly.GetExecutingAssembly());
        }

        public static String ExtractFile(String metadataName, Assembly assembly)
        {
            //see if it's cached
            if (codeFileMapping.ContainsKey(metadataName))
            {
                return codeFileMapping[metadataName] as String;
            }

            // GetTempFileName creates an empty, uniquely named file in the temp folder, which is
            // then overwritten with the resource bytes.
            String filePath = Path.GetTempFileName();

            System.IO.Stream input = assembly.GetManifestResourceStream(metadataName);

            if (input != null && input.CanRead)
            {
                BinaryReader reader = new BinaryReader(input);

                BinaryWriter writer = new BinaryWriter(new FileStream(filePath, FileMode.Create));

                const int chunk = 256;
                byte[] buffer = new byte[chunk];
                // Copies the resource in 256-byte chunks until the reader reports no more input.
                while (reader.PeekChar() != -1)
                {
                    int read = reader.Read(buffer, 0, buffer.Length);
                    writer.Write(buffer, 0, read);
                }
                reader.Close();
                writer.Close();

            }
            else
            {
                throw new ArgumentException(String.Format("Unable to load resource {0}", metadataName));
            }


            // split off only the file name
            String file = Path.GetFileName(filePath);

            //store name in cache
            codeFileMapping[metadataName] = file;

            return file;
        }


        public static String ExtractCode(String metadataName)
        {
            return ExtractCode(metadataName, Assembly.GetExecutingAssembly());
        }

        /// <summary>
        /// A cached resource is read back from its temp file. Otherwise the resource stream is read
        /// directly as text, and nothing is added to the cache.
        /// </summary>
        public static String ExtractCode(String metadataName, Assembly assembly)
        {
            //see if it's cached
            if (codeFileMapping.ContainsKey(metadataName))
            {
                return File.ReadAllText(Path.Combine(Path.GetTempPath(), codeFileMapping[metadataName] as String));
            }

            
            String filePath = Path.GetTempFileName();

            System.IO.Stream input = assembly.GetManifestResourceStream(metadataName);

            if (input != null && input.CanRead)
            {
                StreamReader reader = new StreamReader(input);

                String code = reader.ReadToEnd();
                reader.Close();

                return code;

            }
            else
            {
                throw new ArgumentException(String.Format("Unable to load resource {0}", metadataName));
            }


                  
        }
    }
}
