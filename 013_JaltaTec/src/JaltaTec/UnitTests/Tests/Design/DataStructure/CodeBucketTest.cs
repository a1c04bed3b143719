/*
 * Stores a code bucket whose single source file has a name several hundred characters long, so the
 * test reaches its end only if the service accepts such a name; a second test refuses to run.
 */
using System.Text;
using TorveNor.Data.DataTypes;
using TorveNor.Data.ORMapper;
using TorveNor.ServiceLayer.Services.CodeBucket;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities.FrameworkUnitTests;

namespace JaltaTec.UnitTests.Tests.Design.DataStructure
{
    public class CodeBucketsTests: IUnitTest
    {
        public void TestReallyLongCodeBucketName()
        {
            // The file name repeats one phrase three times; the bucket gets a system user context,
            // the name "TestLong", one small C# source file and an empty assembly reference array.
            CodeBucketService.Instance.AddOrUpdateCodeBucket(new SystemUserContext(), "TestLong", new []{
                new FileData("thisisareallyrealyreallylongcodefilenamethatistoolongforfilesystembutstillcouldbeusedasapotentialnameforthisusethisisareallyrealyreallylongcodefilenamethatistoolongforfilesystembutstillcouldbeusedasapotentialnameforthisusethisisareallyrealyreallylongcodefilenamethatistoolongforfilesystembutstillcouldbeusedasapotentialnameforthisuse", Encoding.UTF8.GetBytes(@"

using System;

namespace testme 
{
    public class ClassOne {}
}

"))},new AbstractAssemblyReference[0]);
        }

        public void InsertBadCodeBucketData()
        {
            // The whole body is this throw, so running the test never writes any code bucket data.
            throw new FrameworkTestMissing("Test used to introduce bad data into code buckets. Should not be run normally");
        }
    }
}
