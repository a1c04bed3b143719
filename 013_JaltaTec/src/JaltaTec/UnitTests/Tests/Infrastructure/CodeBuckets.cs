/*
 * Tests how the shared CodeBucketService instance accepts or rejects C# source added to a named
 * code bucket. Each test wraps source text as UTF-8 bytes in a FileData, or in a CodeFileData that
 * also carries a type name and an id. It adds the file with AddOrUpdateCodeBucket under a
 * SystemUserContext. It then checks the result through GetCodeBucket or GetCodeBucketCodeFiles,
 * and through the bucket's folder on disk. That folder is CodeBucketsDirectory joined with
 * GetFlavouredName of the bucket name. The tests share no fields, but each leaves service and disk
 * state behind under its own bucket name.
 */
using System;
using System.IO;
using System.Reflection.Emit;
using System.Text;
using TorveNor.Data.DataTypes;
using TorveNor.Design.DataStructure;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Services.CodeBucket;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities.CodeGeneration.CodeBucket;
using TorveNor.Utilities.FrameworkUnitTests;

namespace JaltaTec.UnitTests.Tests.Infrastructure
{
    public class CodeBuckets : IUnitTest
	{
        /// <summary>
        /// Stores bucket "TestCodeBuckets" with file TestMe, then adds file TestMe2 declaring the
        /// same TestMe.TestMeClass to the same bucket. The second add must throw, and the bucket
        /// must still hold exactly one file, both in the service and on disk.
        /// </summary>
        public void DuplicateClassInCodeBuckets()
        {
            string serviceMemberContent = @"
             using System;  
             namespace TestMe {
                public class TestMeClass {
                } 
             }";
            FileData cs = new FileData("TestMe", Encoding.UTF8.GetBytes(serviceMemberContent));

            // This add is not wrapped in a try, so an exception here escapes the method; the first
            // valid file must be accepted.
            CodeBucketService.Instance.AddOrUpdateCodeBucket(new SystemUserContext(), "TestCodeBuckets", new FileData[] { cs }, null);

            serviceMemberContent = @"
             using System;  
             namespace TestMe {
                public class TestMeClass {
                } 
             }";
            // The source text is identical and only the file name changes, so the clash is on the
            // declared type, not on the file name.
            cs = new FileData("TestMe2", Encoding.UTF8.GetBytes(serviceMemberContent));

            bool thrown = false;
            // The catch takes any exception type, and the test does not inspect which error was
            // raised.
            try
            {
                CodeBucketService.Instance.AddOrUpdateCodeBucket(new SystemUserContext(), "TestCodeBuckets", new FileData[] { cs }, null);
            }
            catch (Exception)
            {
                thrown = true;
                
            }

            FrameworkUnitTestAssertion.Assert(thrown, "expected exception");
            // A count of 1 shows the rejected second file was not merged into the stored bucket.
            FileData[] resultFileData = CodeBucketService.Instance.GetCodeBucketCodeFiles(new SystemUserContext(), "TestCodeBuckets");
            FrameworkUnitTestAssertion.Assert(resultFileData.Length == 1, "Should be one file in code buckets in stored code bucket");
            // DirectoryInfo.GetFiles throws if the folder does not exist and counts only top-level
            // files, so this check needs the bucket folder to be present.
            DirectoryInfo codeBucketsFolder = new DirectoryInfo(Path.Combine(Settings.InstanceSettings.CodeBucketsDirectory, CodeBucketService.GetFlavouredName("TestCodeBuckets")));
            FrameworkUnitTestAssertion.Assert(codeBucketsFolder.GetFiles().Length == 1, "only good file should be on file system");
        }

        /// <summary>
        /// The source cannot compile because of "Syste m" and a namespace that starts with a digit.
        /// The add must throw and leave neither a bucket header nor a bucket folder.
        /// </summary>
        public void BadCodeInCodeBuckets()
        {
            string serviceMemberContent = @"
             using Syste m;  
             namespace 1TestMe {
                public class TestMeClass {
                } 
             }";
            
            FileData cs = new FileData("TestMe", Encoding.UTF8.GetBytes(serviceMemberContent));

            bool thrown = false;
            try
            {
                CodeBucketService.Instance.AddOrUpdateCodeBucket(new SystemUserContext(), "TestBadCodeBuckets", new[] { cs }, null);
            }
            catch (Exception)
            {
                thrown = true;
                
            }

            FrameworkUnitTestAssertion.Assert(thrown, "expected exception");
            // A null header means the failed add left no bucket record behind.
            CodeBucketHeader header = CodeBucketService.Instance.GetCodeBucket(new SystemUserContext(), "TestBadCodeBuckets");
            FrameworkUnitTestAssertion.Assert(header == null, "code bucket should be null");

            // Builds the path from Settings.InstanceSettings.CodeBucketsDirectory
            // and the flavoured name, as the other tests do.
            DirectoryInfo codeBucketsFolder = new DirectoryInfo(Path.Combine(Settings.InstanceSettings.CodeBucketsDirectory, CodeBucketService.GetFlavouredName("TestBadCodeBuckets")));
            // This checks whether the folder exists, not how many files it holds, so even an empty
            // folder fails the test. AssertAlways fails unconditionally with its message.
            if (codeBucketsFolder.Exists)
            {
                FrameworkUnitTestAssertion.AssertAlways("Bad Files should not be written down to the file system");
            }

        }

        /// <summary>
        /// The same uncompilable source is tied through CodeFileData to the full name of
        /// DefinedDataStructure and the id "ThisisABadID". With no try around the add, the add is
        /// expected to succeed. The bucket should then report one file while its folder holds zero
        /// files, so the folder must exist but stay empty.
        /// </summary>
        public void CodeFileHookedToBadId()
        {
            string serviceMemberContent = @"
             using Syste m;  
             namespace 1TestMe {
                public class TestMeClass {
                } 
             }";
            FileData cs = new CodeFileData("TestMe", Encoding.UTF8.GetBytes(serviceMemberContent), typeof (DefinedDataStructure).FullName, "ThisisABadID");

            CodeBucketService.Instance.AddOrUpdateCodeBucket(new SystemUserContext(), "TestBadID", new FileData[] { cs }, null);

            FileData[] resultFileData = CodeBucketService.Instance.GetCodeBucketCodeFiles(new SystemUserContext(), "TestBadID");
            FrameworkUnitTestAssertion.Assert(resultFileData.Length == 1, "code bucket should have one file in it");
            DirectoryInfo codeBucketsFolder = new DirectoryInfo(Path.Combine(Settings.InstanceSettings.CodeBucketsDirectory, CodeBucketService.GetFlavouredName("TestBadID")));
            FrameworkUnitTestAssertion.Assert(codeBucketsFolder.GetFiles().Length == 0, "Should be zero files in code buckets");
        }

        /// <summary>
        /// The same uncompilable source is tied to the Folder type and id "SYSTEM FOLDER". Unlike
        /// the bad-id case, the add must throw and leave no header and no folder, the same outcome
        /// as BadCodeInCodeBuckets.
        /// </summary>
        public void CodeFileHookedToGoodId()
        {
            string serviceMemberContent = @"
             using Syste m;  
             namespace 1TestMe {
                public class TestMeClass {
                } 
             }";

            FileData cs = new CodeFileData("TestMe", Encoding.UTF8.GetBytes(serviceMemberContent), typeof(Folder).FullName, "SYSTEM FOLDER");

            bool thrown = false;
            try
            {
                CodeBucketService.Instance.AddOrUpdateCodeBucket(new SystemUserContext(), "TestGoodIdWithBadCode", new FileData[] { cs }, null);
            }
            catch (Exception)
            {
                thrown = true;
            }
            FrameworkUnitTestAssertion.Assert(thrown, "should have thrown exception");
            CodeBucketHeader header = CodeBucketService.Instance.GetCodeBucket(new SystemUserContext(), "TestGoodIdWithBadCode");
            FrameworkUnitTestAssertion.Assert(header == null, "code bucket should be null");
            var codeBucketsFolder = new DirectoryInfo(Path.Combine(Settings.InstanceSettings.CodeBucketsDirectory, CodeBucketService.GetFlavouredName("TestGoodIdWithBadCode")));
            if (codeBucketsFolder.Exists)
            {
                FrameworkUnitTestAssertion.AssertAlways("Bad Files should not be written down to the file system");
            }
        }

        /// <summary>
        /// The type name "BadTypeName" is paired with a valid-looking id. The expected outcome
        /// matches CodeFileHookedToBadId: the add succeeds, the bucket reports one file, and the
        /// folder on disk holds none.
        /// </summary>
        public void CodeFileHookedToBadType()
        {
            string serviceMemberContent = @"
             using Syste m;  
             namespace 1TestMe {
                public class TestMeClass {
                } 
             }";

            FileData cs = new CodeFileData("TestMe", Encoding.UTF8.GetBytes(serviceMemberContent), "BadTypeName", "SYSTEM FOLDER");

            CodeBucketService.Instance.AddOrUpdateCodeBucket(new SystemUserContext(), "TestBadType", new FileData[] { cs }, null);

            FileData[] resultFileData = CodeBucketService.Instance.GetCodeBucketCodeFiles(new SystemUserContext(), "TestBadType");
            FrameworkUnitTestAssertion.Assert(resultFileData.Length == 1, "code bucket should have one file in it");
            var codeBucketsFolder = new DirectoryInfo(Path.Combine(Settings.InstanceSettings.CodeBucketsDirectory, CodeBucketService.GetFlavouredName("TestBadType")));
            FrameworkUnitTestAssertion.Assert(codeBucketsFolder.GetFiles().Length == 0, "Should be zero files in code buckets");
        }
    }
}
