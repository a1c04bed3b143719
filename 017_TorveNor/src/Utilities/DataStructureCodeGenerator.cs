/*
 * Generates C# source for data structures and enum types by rendering NVelocity templates, and can
 * write the results into a code directory together with the assembly references the code needs.
 * For a data structure, the directory overload calls the FileData[] overload, which prepares the
 * context through GetContext and renders the type template. When database markups and an entity
 * service are both requested, it also renders a service template. The directory overload then
 * writes those files and merges in references from
 * GetReferencedAssembliesFromDefinedDataStructure. Enum types follow the same write path with a
 * single file and no references, and results are gathered in the nested DataStructureCode.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using TorveNor.Data.DataTypes;
using TorveNor.Data.ORMapper;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.DataStructure;
using TorveNor.ServiceLayer.Services.CodeBucket;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using TorveNor.ServiceLayer.Services.Folder;
using static TorveNor.ServiceLayer.Settings;
using TorveNor.ServiceLayer.Utilities;
using NVelocity;

namespace TorveNor.Utilities
{
    public class DataStructureCodeGenerator : IDataStructureCodeGenerator
    {
		/// <summary>
		/// Used here only to warn about related member types that cannot be resolved.
		/// </summary>
		private readonly Log log = new Log("Service Layer");
		/// <summary>
		/// Matches the ".DataService" part of the service file name built in the FileData[]
		/// overload.
		/// </summary>
		public const string DATA_SERVICE_FILE_NAME_SUFFIX = ".DataService";

        /// <summary>
        /// Normalizes the structure in place (nullable member types and default namespace) before
        /// cloning it into the context as "type". Templates therefore see the adjusted values, and
        /// the caller's object keeps them too. GeneratorHelper is exposed to templates as "helper".
        /// </summary>
        protected virtual VelocityContext GetContext(DefinedDataStructure datatype)
        {
            datatype = this.FixNullableForDataType(datatype);
            datatype.UpdateDefaultNamespace();
            VelocityContext vc = new VelocityContext();
            vc.Put("type", WritableHelper.Clone(datatype, false));
            vc.Put("helper", new GeneratorHelper());
            return vc;
        }

        /// <summary>
        /// Rewrites each member whose related type name begins with the Nullable&lt;&gt; full name
        /// into the name TypeUtilities.GetFullTypeName gives for the resolved type. Members whose
        /// type cannot be resolved keep their text, and the changes are made on the passed object,
        /// which is also returned.
        /// </summary>
        private DefinedDataStructure FixNullableForDataType(DefinedDataStructure datatype)
        {
            if (datatype.Children != null && datatype.Children.Length > 0)
            {
                foreach (DefinedDataTypeDataMember child in datatype.Children)
                {
                    if ((!string.IsNullOrEmpty(child.RelatedToDataType)) && (child.RelatedToDataType.StartsWith(typeof(Nullable<>).FullName)))
                    {
                        Type relatedType = TypeUtilities.FindTypeByFullName(child.RelatedToDataType, true);
                        if (relatedType!=null)
                        {
                            child.RelatedToDataType = TypeUtilities.GetFullTypeName(relatedType);
                        }
                    }
                }
            }
            return datatype;
        }

        /// <summary>
        /// Writes the generated files under codeDirectory, overwriting files of the same name, and
        /// records each with its content type. generatedFiles[0] is always the type file, and [1]
        /// is the service file when both flags are on; a null Contents becomes an empty file.
        /// </summary>
        public virtual IDataStructureCode GenerateCodeFromDefinedDataStructure(DefinedDataStructure datatype, string codeDirectory)
        {
            DataStructureCode code = new DataStructureCode();

            var generatedFiles = this.GenerateCodeFromDefinedDataStructure(datatype);
            // The type file is always expected, so an empty result is treated as an error.
            if (ArrayUtilities.IsEmpty(generatedFiles))
                throw new LoggedException("GenerateFromDefinedDataStructure returned an empty array");
           
			//add the data type code.
			var fileData = new CodeFile();
			fileData.Location = Path.Combine(codeDirectory, generatedFiles[0].FileName);

			File.WriteAllBytes(fileData.Location, generatedFiles[0].Contents ?? new byte[] {});
            fileData.ContentType = CodeFileType.DataType;
            code.AddFile(fileData);
		   
			if (datatype.IncludeDatabaseMarkups && datatype.GenerateEntityServiceFor)
			{
				// add data service file
				fileData = new CodeFile();
			   // The service file must be present because the same two flags caused it to be
			   // rendered in the FileData[] overload.
			   if(generatedFiles.Length<2)
					throw new LoggedException("GenerateFromDefinedDataStructure didn't returned the service code file");
				
				fileData.Location = Path.Combine(codeDirectory, generatedFiles[1].FileName);

				File.WriteAllBytes(fileData.Location, generatedFiles[1].Contents ?? new byte[] {});
				fileData.ContentType = CodeFileType.DataService;
			  
					code.AddFile(fileData);
				   
			}
            var dataStruct = this.GetReferencedAssembliesFromDefinedDataStructure(datatype);
            // A null reference array counts as none and null entries are skipped. Any reference
            // that is not a name reference fails the whole call, and names already recorded are
            // skipped because AddAssemblyReference throws on duplicates.
            foreach (AbstractAssemblyReference asmReference in dataStruct ?? new AbstractAssemblyReference[] { })
            {
                if (asmReference == null)
                    continue;
                if (!(asmReference is AssemblyNameReference))
                    throw new LoggedException(string.Format("invalid assembly reference '{0}' for datastructure '{1}'.", asmReference, datatype.DataTypeFullName));
                string asmName = ((AssemblyNameReference)asmReference).AssemblyName;
                if (!code.ReferencedAssembliesNames.Contains(asmName))
                    code.AddAssemblyReference(asmName);
            }

            return code;
        }

        /// <summary>
        /// Renders the type template, or datatype.TemplateForType when set, into
        /// "&lt;DataTypeFullName&gt;.cs". When both flags are on, it also renders the service
        /// template, or TemplateForService, into "&lt;DataTypeFullName&gt;.DataService.cs".
        /// Failures inside the try are rethrown as a LoggedException naming type and namespace,
        /// with the original as inner exception; errors from GetContext propagate unchanged.
        /// </summary>
        public virtual FileData[] GenerateCodeFromDefinedDataStructure(DefinedDataStructure datatype)
        {
            List<FileData> retVal = new List<FileData>();
            VelocityContext context = this.GetContext(datatype);
            context.Put("includeDatabaseMarkups", datatype.IncludeDatabaseMarkups);
            try
            {
				string templateFile = "TorveNor.Utilities.CodeGeneration.Templates.DefinedDataStructure.vm";

                if (!string.IsNullOrEmpty(datatype.TemplateForType))
                {
					templateFile = datatype.TemplateForType;
                }
                
                string code = TemplateGenerator.GetCodeFromTemplate(context, templateFile);
                retVal.Add(new FileData(datatype.DataTypeFullName + ".cs", Encoding.UTF8.GetBytes(code)));
				 
				if (datatype.IncludeDatabaseMarkups && datatype.GenerateEntityServiceFor)
				{
					templateFile = "TorveNor.Utilities.CodeGeneration.Templates.EntityDataService.vm";
					if (!string.IsNullOrEmpty(datatype.TemplateForService))
					{
						templateFile = datatype.TemplateForService;
					}
					code = TemplateGenerator.GetCodeFromTemplate(context, templateFile);
					// The service file carries the structure's runtime type name and full type
					// name, unlike the plain FileData used for the type file.
					retVal.Add(new CodeFileData(datatype.DataTypeFullName + ".DataService.cs", Encoding.UTF8.GetBytes(code), datatype.GetType().FullName, datatype.DataTypeFullName));
				}
				
            }
            catch (Exception ex)
            {
                throw new LoggedException("Failed to create and load code for " + datatype.DataTypeName + " in " + datatype.DataTypeNameSpace, ex);
            }
            return retVal.ToArray();
        }

        /// <summary>
        /// Builds the reference list starting with TorveNor.dll and System.dll. It then adds, by
        /// file name, the assembly of the base class and of each member type the ORM mapper
        /// recognizes. The base class assembly is skipped when it lies under the code buckets
        /// assemblies directory, and any assembly with an empty Location is skipped.
        /// </summary>
        public virtual AbstractAssemblyReference[] GetReferencedAssembliesFromDefinedDataStructure(DefinedDataStructure datatype)
        {
            List<AbstractAssemblyReference> assemblies = new List<AbstractAssemblyReference>();
            assemblies.Add(new AssemblyNameReference("TorveNor.dll"));
            assemblies.Add(new AssemblyNameReference("System.dll"));

            ORM<NativeDataType> typemapper = new ORM<NativeDataType>();

            if (!string.IsNullOrEmpty(datatype.SuperClass))
            {
                Type superType = TypeUtilities.FindTypeByFullName(datatype.SuperClass, true);
                // A base class not found as a loaded type must exist as a defined data structure;
                // it then adds no reference, and otherwise the call fails.
                if (superType == null)
                {
                    if (DataStructureService.Instance.GetDataStructureByName(new SystemUserContext(), datatype.SuperClass) == null)
                        throw new LoggedException(string.Format("Base Type '{0}' was not found", datatype.SuperClass));
                }
                else if (!superType.Assembly.Location.StartsWith(InstanceSettings.CodeBucketsAssembliesDirectory) && !string.IsNullOrEmpty(superType.Assembly.Location))
                {
                    var asmName = Path.GetFileName(superType.Assembly.Location);
                    if (!assemblies.Exists(r => r is AssemblyNameReference && ((AssemblyNameReference)r).AssemblyName == asmName))
                        assemblies.Add(new AssemblyNameReference(asmName));
                }
            }

            foreach (DefinedDataTypeDataMember dtm in datatype.Children ?? new DefinedDataTypeDataMember[] { })
            {
                // Only member types the ORM mapper reports through Exists are considered; other
                // members add no reference.
                if (!string.IsNullOrEmpty(dtm.RelatedToDataType) && typemapper.Exists(dtm.RelatedToDataType, false, false))
                {
                    Type relatedType = TypeUtilities.FindTypeByFullName(dtm.RelatedToDataType, true);

                    if (relatedType == null)
                    {
                        log.Warn(string.Format("related type '{0}' was not found", dtm.RelatedToDataType));
                        continue;
                    }
                    // Assembly.Location is empty for assemblies loaded from bytes, so there is no
                    // file name to reference.
                    if (string.IsNullOrEmpty(relatedType.Assembly.Location))
                    {
                        continue;
                    }
                    var asmName = Path.GetFileName(relatedType.Assembly.Location);
                    if (!assemblies.Exists(r => r is AssemblyNameReference && ((AssemblyNameReference)r).AssemblyName == asmName))
                        assemblies.Add(new AssemblyNameReference(asmName));
                }
            }
            if (datatype.IncludeDatabaseMarkups && datatype.GenerateEntityServiceFor)
            {
                // Added without the duplicate check used for the other entries.
                assemblies.Add(new AssemblyNameReference("System.ServiceModel.dll"));
            }
            return assemblies.ToArray();
        }

        /// <summary>
        /// Writes the single rendered enum file into codeDirectory and records it as a DataType
        /// file; no assembly references are added.
        /// </summary>
        public virtual IDataStructureCode GenerateCodeFromEnumDataType(EnumDataType datatype, string codeDirectory)
        {
            DataStructureCode code = new DataStructureCode(); 

			var generatedFile = this.GenerateCodeFromEnumDataType(datatype);
            var fileData = new CodeFile();
            fileData.Location = Path.Combine(codeDirectory, generatedFile.FileName);
            
			File.WriteAllBytes(fileData.Location, generatedFile.Contents);
            fileData.ContentType = CodeFileType.DataType;
            code.AddFile(fileData);

            return code;
        }

        public virtual FileData GenerateCodeFromEnumDataType(EnumDataType datatype)
        {
            VelocityContext vc = new VelocityContext();
            // Fills in a missing namespace on the passed object: "Undefined" when there is no
            // folder, otherwise one built from EntityFolderID. The value stays on datatype after
            // the call.
            if (string.IsNullOrEmpty(datatype.DataTypeNameSpace))
            {
                if (string.IsNullOrEmpty(datatype.EntityFolderID))
                {
                    datatype.DataTypeNameSpace = "Undefined";
                }
                else
                {
                    datatype.DataTypeNameSpace = CodeCompiler.BuildNameSpace(datatype.EntityFolderID);
                }
            }
            vc.Put("type", datatype);

            string code = TemplateGenerator.GetCodeFromTemplate(vc, "TorveNor.Utilities.CodeGeneration.Templates.EnumDataType.vm");
            
			return new CodeFileData(datatype.DataTypeFullName + ".cs", Encoding.UTF8.GetBytes(code), datatype.GetType().FullName, datatype.DataTypeFullName);
        }

        /// <summary>
        /// Holds results as sequences extended with Concat. Both Add methods throw a
        /// LoggedException on a duplicate, and duplicate files are judged by CodeFile.Equals,
        /// meaning the same content type and location.
        /// </summary>
        protected class DataStructureCode : IDataStructureCode
        {
            public void AddAssemblyReference(string assemblyName)
            {
                if (referencedAssemblies.Contains(assemblyName))
                    throw new LoggedException("assembly is already in assemblies list");
                referencedAssemblies = referencedAssemblies.Concat(new[] { assemblyName });
            }

            public void AddFile(CodeFile file)
            {
                if (files.Contains(file))
                    throw new LoggedException("file is already in files list");
                files = files.Concat(new[] { file });
            }

            public IEnumerable<string> ReferencedAssembliesNames
            {
                get { return referencedAssemblies; }
            }

            public IEnumerable<CodeFile> Files
            {
                get { return files; }
            }

            IEnumerable<string> referencedAssemblies = new string[] { };
            IEnumerable<CodeFile> files = new CodeFile[] { };
        }
    }
}
