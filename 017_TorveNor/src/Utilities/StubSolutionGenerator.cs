/*
 * Packs a generated stub solution for a data structure into a zip and returns it as file data.
 * CreateStubSolutionPackage lays out a temporary Solution folder containing a Service project with
 * code for the data structure and its contained types, plus an optional WindowsAction project. It
 * also writes a build file per project, a top-level build file listing them and a solution file
 * listing the projects. Each project generator returns a ProjectInfo: its relative path places the
 * per-project build file, and its GUID and name go into the solution template. Finally the
 * Solution folder is zipped and the archive is read back into memory.
 */
using System;
using System.IO;
using System.Collections.Generic;
using NVelocity;

using TorveNor.Utilities;
using TorveNor.Data.DataTypes;
using TorveNor.Design.DataStructure;

namespace TorveNor.Utilities
{
    public static class StubSolutionGenerator
    {
        /// <summary>
        /// containedTypes must not be null, because it is enumerated directly; an empty array adds
        /// only the main type's files. The Windows action flag decides whether a second project is
        /// generated, while all three flags reach the stub templates.
        /// </summary>
        public static FileData CreateStubSolutionPackage(DefinedDataStructure datatype,AbstractDataType[] containedTypes, bool includeWindowsAction, bool includeSilverLightAction, bool includeWin32Action)
        {
            if (datatype == null)
            {
                throw new ArgumentNullException("datatype");
            }
            
            //temp directory
            DirectoryInfo tempDirectory = FileUtilities.CreateTempDirectory();
            
            //create the directory structure
            DirectoryInfo solutionDirectory = tempDirectory.CreateSubdirectory("Solution");
            
            //projectinfo
            List<ProjectInfo> projects = new List<ProjectInfo>();

            //build info
            List<string> buildInfo = new List<string>();

            //create the datatype directory
            DirectoryInfo serviceDirectory = solutionDirectory.CreateSubdirectory("Service");
            
            //generate all the types
            //create the codefilelist for compiling.
            List<string> codefiles = new List<string>();

            #region datatype

            // The action class names are derived from the data type's namespace. For example, a
            // namespace A.B gives A.B.WindowsAction, A.B.SilverLightAction and A.B.Win32Action.
            StubCodeGenerator generator = new StubCodeGenerator(includeWindowsAction, includeSilverLightAction, includeWin32Action, datatype.DataTypeNameSpace + @".WindowsAction", datatype.DataTypeNameSpace + @".SilverLightAction", datatype.DataTypeNameSpace + @".Win32Action");
       
            IDataStructureCode code = generator.GenerateCodeFromDefinedDataStructure(datatype, serviceDirectory.FullName);

            foreach (CodeFile file in code.Files)
            {
                // Only file names are kept, because the project file is written into the same
                // Service folder as the code.
                codefiles.Add(Path.GetFileName(file.Location));
            }

            #endregion

            #region contained types

            //call generate datatypes with the passed types
            foreach(CodeFile file in GenerateDataTypes(containedTypes, serviceDirectory.FullName))
            {
                codefiles.Add(Path.GetFileName(file.Location));
            }

            #endregion

            //generate the datatype project
            ProjectInfo dataTypeProject = ProjectGenerator.GenerateDotNetClassLibraryProject(datatype.DataTypeName, codefiles.ToArray(), solutionDirectory.FullName);
            // The library project's relative path has the form .\Service\Name.csproj, so
            // GetDirectoryName gives .\Service and the build file lands beside the project. Its
            // full path is kept for the top-level build file.
            buildInfo.Add(GenerateBuildDotNetLibraryFile(dataTypeProject.ProjectName, new String[] { "TorveNor.dll" }, Path.Combine(solutionDirectory.FullName, Path.GetDirectoryName(dataTypeProject.RelativePath))));
            projects.Add(dataTypeProject);

            #region windowsaction

            if (includeWindowsAction)
            {
                // The folder is created here because the project generator writes into it without
                // creating it.
                solutionDirectory.CreateSubdirectory("WindowsAction");

                // The project name is fixed, so the project file is always WindowsAction.csproj.
                ProjectInfo windowsActionProject = ProjectGenerator.GenerateWindowsActionProject(datatype.DataTypeNameSpace, @"WindowsAction", solutionDirectory.FullName);
                buildInfo.Add(GenerateBuildDotNetLibraryFile(windowsActionProject.ProjectName, new String[] { "TorveNor.Net.dll", "ServicesClients.Net.dll", "Decisions.Win.UI.dll" }, Path.Combine(solutionDirectory.FullName,Path.GetDirectoryName(windowsActionProject.RelativePath))));
                projects.Add(windowsActionProject);
            }
            #endregion

            #region solution

            GenerateSolutionFile(solutionDirectory.FullName, projects.ToArray());

            #endregion

            #region build

            GenerateBuildFile(buildInfo.ToArray(), solutionDirectory.FullName);

            #endregion

            #region zip file

            // The zip is placed in the temporary directory, outside the Solution folder being
            // zipped, so the archive does not contain itself.
            FileInfo zipfileinfo = new FileInfo(Path.Combine(tempDirectory.FullName, datatype.DataTypeFullName + ".zip"));
            ZipUtilities.ZipDirectory(zipfileinfo, solutionDirectory);

            #endregion
            
            return new FileData(zipfileinfo.Name, File.ReadAllBytes(zipfileinfo.FullName));
        }

        /// <summary>
        /// Makes a new solution GUID on every call. The template receives the projects with their
        /// paths, GUIDs and names.
        /// </summary>
        private static void GenerateSolutionFile(string outputDirectory, ProjectInfo[] projects)
        {
            string solutionGUID = Guid.NewGuid().ToString();
           
            string solutionfilepath =  Path.Combine(outputDirectory, "Solution.sln");
                
            VelocityContext context = new VelocityContext();
            context.Put("solutionGUID", solutionGUID);
            context.Put("projects", projects);
            
            String code = TemplateGenerator.GetCodeFromTemplate(context, "TorveNor.Utilities.CodeGeneration.Templates.Solution.vm");

            WriteCodeToFile(solutionfilepath, code);
        }

        /// <summary>
        /// Writes code only for defined structures and enums. A native type produces no file but
        /// must resolve by full name, or generation stops with a LoggedException. Any other kind
        /// throws NotSupportedException.
        /// </summary>
        private static CodeFile[] GenerateDataTypes(AbstractDataType[] containedTypes, String directory)
        {
            //create the codefilelist for compiling.
            List<CodeFile> codefiles = new List<CodeFile>();

            DataStructureCodeGenerator generator = new DataStructureCodeGenerator();

            foreach(AbstractDataType type in containedTypes)
            {
                //generate the code
                if ( type is DefinedDataStructure )
                {

                    IDataStructureCode code = generator.GenerateCodeFromDefinedDataStructure(type as DefinedDataStructure, directory);
                    codefiles.AddRange(code.Files);
                }
                else if ( type is EnumDataType )
                {
                    IDataStructureCode code = generator.GenerateCodeFromEnumDataType(type as EnumDataType, directory);
                    codefiles.AddRange(code.Files);
                }
                else if ( type is NativeDataType)
                {
                    //if no type exists for the type throw an exception 
                    if ( TypeUtilities.FindTypeByFullName(type.DataTypeFullName, true) == null )
                    {
                        throw new LoggedException("cannot load type " + type.DataTypeFullName);
                    }
                }
                else
                {
                    throw new NotSupportedException();
                }
            }

            return codefiles.ToArray();
        }
        
        /// <summary>
        /// references lists the assembly file names handed to the build template. The method
        /// returns the full path of the written file.
        /// </summary>
        private static String GenerateBuildDotNetLibraryFile(String projectName, String[] references, String outputDirectory)
        {

            VelocityContext context = new VelocityContext();
            context.Put("projectName", projectName);
            context.Put("references", references);            
            
            String code = TemplateGenerator.GetCodeFromTemplate(context, "TorveNor.Utilities.CodeGeneration.Templates.BuildDotNetLibrary.vm");
            
            String fileName = Path.Combine(outputDirectory, "default.build");
            WriteCodeToFile(fileName, code);
            return fileName;
        }

        /// <summary>
        /// This file shares the name default.build with the per-project files but is written to the
        /// Solution root, so none of them overwrite each other.
        /// </summary>
        private static String GenerateBuildFile(String[] buildfiles, String outputDirectory)
        {
            VelocityContext context = new VelocityContext();
            context.Put("buildfiles", buildfiles);
            
            String code = TemplateGenerator.GetCodeFromTemplate(context, "TorveNor.Utilities.CodeGeneration.Templates.Build.vm");

            String fileName = Path.Combine(outputDirectory, "default.build");
            WriteCodeToFile(fileName, code);
            return fileName;
        }

        /// <summary>
        /// As in ProjectGenerator, File.Create replaces an existing file.
        /// </summary>
        private static void WriteCodeToFile(String filepath, String code)
        {
            StreamWriter sw = new StreamWriter(File.Create(filepath));
            sw.Write(code);
            sw.Close();
        }

    }

    internal class ProjectInfo
    {
        private String relativePath;
        private String projectGUID;
        private String projectName;

        public String RelativePath
        {
            get { return relativePath;}
            set { relativePath = value;}
        }

        public String ProjectGUID
        {
            get { return projectGUID;}
            set { projectGUID = value;}
        }

        public String ProjectName
        {
            get { return projectName;}
            set { projectName = value;}
        }

        public ProjectInfo(string relativePath, string projectGUID, string projectName) 
        {
            this.relativePath = relativePath;
            this.projectGUID = projectGUID;
            this.projectName = projectName;
        }
    }
}
