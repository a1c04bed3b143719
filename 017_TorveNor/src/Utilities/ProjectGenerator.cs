/*
 * Renders NVelocity templates into project files under a generated solution directory and reports
 * each project back as a ProjectInfo. Each generator builds a fresh VelocityContext and renders it
 * through TemplateGenerator. It writes the text with WriteCodeToFile and returns the project's
 * relative path, new GUID and name, which the solution template later lists.
 */
using System;
using System.IO;
using NVelocity;

namespace TorveNor.Utilities
{
    internal static class ProjectGenerator
    {
        /// <summary>
        /// The WindowsAction folder under codeDirectory must already exist, because File.Create
        /// does not create directories. The class file is written before the project file.
        /// </summary>
        public static ProjectInfo GenerateWindowsActionProject(string Namespace, string projectName, string codeDirectory)
        {
            String projFilepath = Path.Combine(codeDirectory, @"WindowsAction\" + projectName + ".csproj");
            String windowsActionClassFilepath = Path.Combine(codeDirectory, @"WindowsAction\WindowsAction.cs");


            VelocityContext windowsActionClassContext = new VelocityContext();
            windowsActionClassContext.Put("namespace", Namespace);

            String windowsActionClassCode = TemplateGenerator.GetCodeFromTemplate(windowsActionClassContext, "TorveNor.Utilities.CodeGeneration.Templates.WindowsActionClass.vm");
            WriteCodeToFile(windowsActionClassFilepath, windowsActionClassCode);


            VelocityContext projContext = new VelocityContext();
            // Each call makes a fresh GUID, so two generated projects never share an id. It is
            // returned so the solution file can refer to the same value.
            String projectguid = Guid.NewGuid().ToString();
            projContext.Put("projectGUID", projectguid);
            projContext.Put("projectName", projectName);
            String projCode = TemplateGenerator.GetCodeFromTemplate(projContext, "TorveNor.Utilities.CodeGeneration.Templates.WindowsActionProject.vm");
            WriteCodeToFile(projFilepath, projCode);

            // This path is relative to codeDirectory, in the form written into the solution file.
            return new ProjectInfo(@".\WindowsAction\" + projectName + ".csproj", projectguid, projectName);
        }

        public static ProjectInfo GenerateDotNetClassLibraryProject(String projectName, String[] fileNames, String codeDirectory)
        {
            String projFilepath = Path.Combine(codeDirectory, @"Service\" + projectName + ".csproj");

            VelocityContext projContext = new VelocityContext();
            String projectguid = Guid.NewGuid().ToString();
            projContext.Put("projectGUID", projectguid);
            projContext.Put("projectName", projectName);
            // These are bare file names, which the project resolves relative to the Service folder
            // it sits in.
            projContext.Put("codeFiles", fileNames);
            String projCode = TemplateGenerator.GetCodeFromTemplate(projContext, "TorveNor.Utilities.CodeGeneration.Templates.DotNetClassLibraryProject.vm");
            WriteCodeToFile(projFilepath, projCode);

            return new ProjectInfo(@".\Service\" + projectName + ".csproj", projectguid, projectName);
        }

        private static void WriteCodeToFile(String filepath, String code)
        {
            // File.Create replaces any existing file of that name.
            StreamWriter sw = new StreamWriter(File.Create(filepath));
            sw.Write(code);
            sw.Close();
        }
    }
}
