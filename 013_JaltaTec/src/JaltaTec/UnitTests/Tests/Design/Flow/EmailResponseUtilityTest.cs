using System;
using System.Runtime.CompilerServices;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using TorveNor.ServiceLayer.Services.Email;
using TorveNor.Utilities.FrameworkUnitTests;
using JaltaTec.UnitTests.Tests.Utilities;

namespace JaltaTec.UnitTests.Tests.Design.Flow
{
    [FrameworkUnitTestCategory("Flow Steps")]
    public class EmailResponseUtilityTest: IUnitTest
    {

        #region Methods
        #region Public Methods

        public void EmailResponseGetIDSectionTest()
        {
            var response = EmailResponseUtility.GetIDSection("NEW GUID");
            FrameworkUnitTestAssertion.Assert(response.IndexOf("[ID: NEW GUID]", StringComparison.OrdinalIgnoreCase) > -1,
                "fail : Should return '[ID: NEW GUID]' instead of '{0}'", response);
        }

        public void EmailResponseGetInlineCommentSectionTest()
        {
            var response = EmailResponseUtility.GetInlineCommentSection(true);
            var expected = "<html><body><p>--- Add Comments Below ---<br/>--- Add Comments Above ---</p></body></html>";
            FrameworkUnitTestAssertion.Assert(expected.Equals(response),
                "Fail : Should return '{0}' instead of '{1}'", expected, response);
            
            response = EmailResponseUtility.GetInlineCommentSection(false);
            expected = "--- Add Comments Below ---\r\n--- Add Comments Above ---";
            FrameworkUnitTestAssertion.Assert(expected.Equals(response),
                "Fail : Should return '{0}' instead of '{1}'", expected, response);
        }
        
        public void EmailResponseGetInlineResponseSectionTest()
        {
            var response = EmailResponseUtility.GetInlineResponseSection();
            var expected = "<html><body><p>--- Reply Below Here ---<br/>--- Reply Above Here ---</p></body></html>";
            FrameworkUnitTestAssertion.Assert(expected.Equals(response),
                "Fail : Should return '{0}' instead of '{1}'", expected, response);
        }
        
        public void EmailResponseGetTopResponseSectionTest()
        {
            var response = EmailResponseUtility.GetTopResponseSection();
            var expected = "--- Reply Above This Line ---";
            FrameworkUnitTestAssertion.Assert(expected.Equals(response),
                "Fail : Should return '{0}' instead of '{1}'", expected, response);
        }
        
        public void EmailResponseGetMailToRespondToTaskLinkTest()
        {
            var response = EmailResponseUtility.GetMailToRespondToTaskLink
                (
                "cab79fb1-8372-44e7-8bfc-5276ff57ebd6",
                "Approved",
                "admin@mailhost.example",
                "RespondToAssignment",
                false
                );
            var expected =
                "<html><body><p><a href='mailto:admin@mailhost.example?subject=RespondToAssignment&body=%0d%0a%0d%0a** Do Not Edit Below Here **%0d%0a--- Reply Below Here ---%0d%0aApproved%0d%0a--- Reply Above Here --- %0d%0a%5bID%3a cab79fb1-8372-44e7-8bfc-5276ff57ebd6%5d%0d%0a            '>Click to Send Approved</a></p></body></html>";
            FrameworkUnitTestAssertion.Assert(expected.Equals(response),
                "Fail : Incorrect format - '{0}'", response);

            response = EmailResponseUtility.GetMailToRespondToTaskLink
                (
                "cab79fb1-8372-44e7-8bfc-5276ff57ebd6",
                "Approved",
                "admin@mailhost.example",
                "RespondToAssignment",
                true
                );
            expected =
                "<html><body><p><a href='mailto:admin@mailhost.example?subject=RespondToAssignment&body=--- Add Comments Below ---%0d%0a--- Add Comments Above ---%0d%0a%0d%0a** Do Not Edit Below Here **%0d%0a--- Reply Below Here ---%0d%0aApproved%0d%0a--- Reply Above Here --- %0d%0a%5bID%3a cab79fb1-8372-44e7-8bfc-5276ff57ebd6%5d%0d%0a            '>Click to Send Approved</a></p></body></html>";
            FrameworkUnitTestAssertion.Assert(expected.Equals(response),
                "Fail : Incorrect format - '{0}'", response);
        }
        
        public void EmailResponseGetRespondToTaskLinkTest()
        {
            var response = EmailResponseUtility.GetRespondToTaskLink
                               ("cab79fb1-8372-44e7-8bfc-5276ff57ebd6", "Approved");
            string expected =
                "<html><body><p><a href='" + Helpers.GetBaseUrl() +
                "/Primary/?action=Respond&amp;assignmentId=cab79fb1-8372-44e7-8bfc-5276ff57ebd6&amp;responseName=Approved'>Approved</a></p></body></html>";

            FrameworkUnitTestAssertion.Assert(expected.Equals(response),
                "Fail : Incorrect response link - '{0}'", response);
        }

        public void EmailResponseGetRespondToTaskURLTest()
        {
            var response = EmailResponseUtility.GetRespondToTaskURL
                ("cab79fb1-8372-44e7-8bfc-5276ff57ebd6", "Approved");
            string expected =
                "<html><body><p><a href='" + Helpers.GetBaseUrl() +
                "/Primary/?action=Respond&amp;assignmentId=cab79fb1-8372-44e7-8bfc-5276ff57ebd6&amp;responseName=Approved'>" + Helpers.GetBaseUrl() +
                "/Primary/?action=Respond&amp;assignmentId=cab79fb1-8372-44e7-8bfc-5276ff57ebd6&amp;responseName=Approved</a></p></body></html>";
            FrameworkUnitTestAssertion.Assert(expected.Equals(response),
                "Fail : Incorrect response URL - '{0}'", response);
        }

        #endregion Public Methods

        #endregion Methods
    }
}
