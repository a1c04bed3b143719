using System;
using System.CodeDom;
using System.CodeDom.Compiler;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using System.Xml.Schema;
using Microsoft.CSharp;
using TorveNor.Utilities;
using TorveNor;

namespace ZenreLia.ServicesClients.Generators
{
    /// <summary>
    /// Data Contract Generator that will generate code to the file path specified after processing the given types.
    /// </summary>
    class DataContractGenerator
    {
        TorveNor.Log log = new TorveNor.Log(typeof(DataContractGenerator));

        /// <summary>
        /// Raised before a type is generated; returning false excludes the type.
        /// </summary>
        public event BeforeDataTypeGeneration BeforeGenerate;

        /// <summary>
        /// Gets or sets the what is considered a known type.
        /// </summary>
        public string[] KnownTypes { get; set; }

        /// <summary>
        /// Gets or sets the directory of the Silverlight Libraries
        /// </summary>
        public string SilverlightLibsDirectory { get; set; }

        /// <summary>
        /// Gets or sets the TargetFramework that code will be generated for
        /// </summary>
        public TargetFramework Platform { get; set; }

        /// <summary>
        /// Governs what types get generated into the output file. Performs the necessary cleanup/Process methods and runs XSD Data Contract Exporters
        /// </summary>
        /// <param name="types"></param>
        /// <param name="codeFilePath"></param>
        public void GenerateCode(Type[] types, string codeFilePath, out string[] generatedTypes)
        {
            log.Debug("exporting DataContract for types");
            var schemas = Export(types);

            log.Debug("importing schemas...");
            var ccu = Import(schemas);

            log.Debug("removing known types");
            ExcludeTypes(ccu);

            // The Silverlight fix runs after exclusion so it only touches types that will be
            // written.
            if (Platform == TargetFramework.SilverLightFramework)
            {
                log.Debug("applying SL fix");
                FixSL(ccu);
            }

            // Enum attributes are copied last, after removal, so only enums that stay in the
            // output are looked up by reflection.
            ResolveEnumAttribures(ccu);

            GenerateCodeFile(ccu, codeFilePath);
            // Names are read after exclusion, so the list matches exactly what the file contains.
            generatedTypes = GetTypesNames(ccu);
        }

        /// <summary>
        /// Runs the XSD Data Contract Exporter method.
        /// </summary>
        /// <param name="types"></param>
        /// <returns></returns>
        private static XmlSchemaSet Export(Type[] types)
        {
            XsdDataContractExporter exporter = new XsdDataContractExporter();
            exporter.Export(types);
            return exporter.Schemas;
        }

        /// <summary>
        /// Returns the Import data of the given schema. Runs the XSD Data Contract Importer method.
        /// </summary>
        /// <param name="schemas"></param>
        /// <returns></returns>
        private static CodeCompileUnit Import(XmlSchemaSet schemas)
        {
            CodeCompileUnit unit = new CodeCompileUnit();
            XsdDataContractImporter importer = new XsdDataContractImporter(unit);
            importer.Import(schemas);
            return unit;
        }

        /// <summary>
        /// Removes the known types that have specified in the KnownTypes List
        /// </summary>
        /// <param name="codeUnit"></param>
        private void ExcludeTypes(CodeCompileUnit codeUnit)
        {
            System.Collections.Generic.HashSet<string> knownTypes = new System.Collections.Generic.HashSet<string>(this.KnownTypes ?? new string[0]);
            // With no known types and no BeforeGenerate handler nothing is removed here.
            if (knownTypes.Count == 0 && this.BeforeGenerate == null)
                return;

            for (int i = 0; i < codeUnit.Namespaces.Count;)
            {
                for (int j = 0; j < codeUnit.Namespaces[i].Types.Count;)
                {
                    string fullName;
                    // Names are built as "Namespace.Type", or just "Type" for the global
                    // namespace, so known-type entries must use the same form.
                    if (string.IsNullOrEmpty(codeUnit.Namespaces[i].Name))
                        fullName = codeUnit.Namespaces[i].Types[j].Name;
                    else
                        fullName = codeUnit.Namespaces[i].Name + "." + codeUnit.Namespaces[i].Types[j].Name;

                    // A removed type is not advanced past, because RemoveAt shifts the next type
                    // into index j. Known types are dropped before BeforeGenerate is raised, so
                    // the handler never sees them.
                    if (knownTypes.Contains(fullName))
                        codeUnit.Namespaces[i].Types.RemoveAt(j);
                    else if (this.BeforeGenerate != null && !this.BeforeGenerate(fullName))
                        codeUnit.Namespaces[i].Types.RemoveAt(j);
                    else
                        j++;
                }

                // Namespaces left empty are dropped so the generated file holds no empty namespace
                // blocks; i only advances when the namespace is kept.
                if (codeUnit.Namespaces[i].Types.Count == 0)
                    codeUnit.Namespaces.RemoveAt(i);
                else
                    i++;
            }
        }

        /// <summary>
        /// Stores the given compile code to the source file
        /// </summary>
        /// <param name="ccu"></param>
        /// <param name="sourceName"></param>
        private static void GenerateCodeFile(CodeCompileUnit ccu, string sourceName)
        {
            CSharpCodeProvider codeProvider = new CSharpCodeProvider();
            FileInfo sourceFile = new FileInfo(sourceName);

            CodeGeneratorOptions options = new CodeGeneratorOptions();
            options.BlankLinesBetweenMembers = true;
            options.BracingStyle = "C";

            // The writer is not in a using block, so an exception while generating leaves the file
            // open until finalization.
            TextWriter tw = new StreamWriter(sourceName);
            codeProvider.GenerateCodeFromCompileUnit(ccu, tw, options);
            tw.Close();
        }

        /// <summary>
        /// Special fixes for Silverlight environment
        /// </summary>
        /// <param name="ccu"></param>
        private static void FixSL(CodeCompileUnit ccu)
        {
            foreach (CodeNamespace ns in ccu.Namespaces)
            {
                foreach (CodeTypeDeclaration codeType in ns.Types)
                {
                    if (codeType.IsClass || codeType.IsStruct)
                    {
                        // Only the first base reference naming IExtensibleDataObject is removed;
                        // its backing property and field go with it so the generated class still
                        // compiles.
                        CodeTypeReference codeTypeRef = FindIExtensibleDataObjectInterface(codeType);
                        if (codeTypeRef != null)
                        {
                            codeType.BaseTypes.Remove(codeTypeRef);
                            DeleteExtensibleDataProperty(codeType);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Gets the string list of the Type Names stored in the CodeCompileUnit
        /// </summary>
        /// <param name="ccu"></param>
        /// <returns></returns>
        private static string[] GetTypesNames(CodeCompileUnit ccu)
        {
            System.Collections.Generic.List<string> types = new System.Collections.Generic.List<string>();
            foreach (CodeNamespace ns in ccu.Namespaces)
                foreach (CodeTypeDeclaration type in ns.Types)
                {
                    if (string.IsNullOrEmpty(ns.Name))
                        types.Add(type.Name);
                    else
                        types.Add(ns.Name + "." + type.Name);
                }

            return types.ToArray();
        }

        /// <summary>
        /// Removes the ExtensionDataObject from the CodeType, if such field exists
        /// </summary>
        /// <param name="codeType"></param>
        private static void DeleteExtensibleDataProperty(CodeTypeDeclaration codeType)
        {
            int i = 0;
            bool removedProperty = false;
            bool removedField = false;

            while (i < codeType.Members.Count)
            {
                // The loop stops once one property and one field are removed; a member only
                // matches on both its name and the ExtensionDataObject type.
                if (!removedProperty && codeType.Members[i] is CodeMemberProperty &&
                    codeType.Members[i].Name == "ExtensionData" &&
                    ((CodeMemberProperty)codeType.Members[i]).Type.BaseType == typeof(ExtensionDataObject).FullName)
                {
                    // i is not incremented after removal because the next member shifts into this
                    // index.
                    codeType.Members.RemoveAt(i);
                    removedProperty = true;
                }
                else if (!removedField && codeType.Members[i] is CodeMemberField &&
                    codeType.Members[i].Name == "extensionDataField" &&
                    ((CodeMemberField)codeType.Members[i]).Type.BaseType == typeof(ExtensionDataObject).FullName)
                {
                    codeType.Members.RemoveAt(i);
                    removedField = true;
                }
                else
                    i++;

                if (removedProperty && removedField)
                    return;
            }
        }

        /// <summary>
        /// Finds the reference, if one exists, of IExtensibleDataObjectInterface in the given Code Declaration
        /// </summary>
        /// <param name="codeType"></param>
        /// <returns></returns>
        private static CodeTypeReference FindIExtensibleDataObjectInterface(CodeTypeDeclaration codeType)
        {
            foreach (CodeTypeReference codeTypeRef in codeType.BaseTypes)
            {
                if (codeTypeRef.BaseType == typeof(IExtensibleDataObject).FullName)
                    return codeTypeRef;
            }

            return null;
        }

        /// <summary>
        /// Resolves Enum custom attributes in the Compile Unit
        /// </summary>
        /// <param name="ccu"></param>
        private static void ResolveEnumAttribures(CodeCompileUnit ccu)
        {
            foreach (CodeNamespace codeNamespace in ccu.Namespaces)
            {
                foreach (CodeTypeDeclaration codeType in codeNamespace.Types)
                {
                    if (codeType.IsEnum)
                    {
                        // The lookup name is always "Namespace.Type", so an enum in the global
                        // namespace is searched with a leading dot.
                        Type type = TypeUtilities.FindTypeByFullName(
                            string.Format("{0}.{1}", codeNamespace.Name, codeType.Name),
                            true);
                        // If the enum type cannot be found, its members keep only the attributes
                        // the importer gave them.
                        if (type != null)
                        {
                            System.Reflection.FieldInfo[] infos = type.GetFields(
                                System.Reflection.BindingFlags.Public |
                                System.Reflection.BindingFlags.Static);

                            // Members are matched to the reflected public static fields by name; a
                            // member with no matching field is left unchanged.
                            foreach (CodeTypeMember member in codeType.Members)
                            {
                                var fieldInfo = infos.FirstOrDefault(item => item.Name == member.Name);
                                if (fieldInfo != null)
                                {
                                    object[] attributes = fieldInfo.GetCustomAttributes(typeof(DescriptionAttribute), false);
                                    // Inherited attributes are not searched, so only descriptions
                                    // declared on the field itself are copied.
                                    foreach (DescriptionAttribute da in attributes)
                                    {
                                        member.CustomAttributes.Add(
                                            new CodeAttributeDeclaration(
                                                "System.ComponentModel.DescriptionAttribute",
                                                new CodeAttributeArgument(
                                                    new CodePrimitiveExpression(da.Description))));
                                    }

                                    BrowsableAttribute browsable = (BrowsableAttribute)System.Reflection.CustomAttributeExtensions.GetCustomAttribute(fieldInfo, typeof(BrowsableAttribute));
                                    if (browsable != null)
                                    {
                                        member.CustomAttributes.Add(
                                            new CodeAttributeDeclaration(
                                                "System.ComponentModel.BrowsableAttribute",
                                                new CodeAttributeArgument(
                                                    new CodePrimitiveExpression(browsable.Browsable))));
                                    }

                                    // Only the message is copied, so the error flag of an obsolete
                                    // value is not carried into the generated code.
                                    ObsoleteAttribute obsolete = (ObsoleteAttribute)System.Reflection.CustomAttributeExtensions.GetCustomAttribute(fieldInfo, typeof(ObsoleteAttribute));
                                    if (obsolete != null)
                                    {
                                        member.CustomAttributes.Add(
                                            new CodeAttributeDeclaration(
                                                "System.ObsoleteAttribute",
                                                new CodeAttributeArgument(
                                                    new CodePrimitiveExpression(obsolete.Message))));
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }
    }
}
