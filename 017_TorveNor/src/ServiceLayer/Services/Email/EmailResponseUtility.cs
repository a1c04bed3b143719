using TorveNor.Design.Flow;
using TorveNor.ServiceLayer.Services.Accounts;
using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.ServiceLayer.Services.Events;
using TorveNor.ServiceLayer.Services.Organization;
using TorveNor.ServiceLayer.Services.Portal;
using TorveNor.ServiceLayer.Utilities;
using System;
using System.Text;
using System.Text.RegularExpressions;

namespace TorveNor.ServiceLayer.Services.Email
{
    public static class EmailResponseUtility
    {
        #region Static/Const

        private static Log log = new Log(typeof(EmailResponseUtility));

        //Looking for ([ID:xxxxx]) format: xxxxx could be any char/char sequence.
        private static string RESPONSE_ID_PATTERN = @"(.*)\[ID:\s*(.*?)\](.*)";

        const string RESPOND_TO_TASK_PAGE = "RespondToTask.aspx";
        const string ASSIGNMENT_ID_KEY = "assignmentId";
        const string RESPONSE_NAME_KEY = "responseName";

        //mobile phone custom messages
        private static string IPHONE_MSG_PATTERN = @"(.*)\nSent\sfrom\smy\siPhone\n(.*)";
        private static string IPAD_MSG_PATTERN = @"(.*)\nSent\sfrom\smy\siPad\n(.*)";
        private static string WINMAIL_MSG_PATTERN = @"(.*)\nSent\sfrom\sWindows\sMail\n(.*)";

        //For Reply Options
        internal const string RESPONSE_ID_KEY = "ResponseID";
        //three possible reply types
        internal const string INLINE_RESPONSE_SECTION_KEY = "InlineResponse";
        internal const string COMMENT_RESPONSE_SECTION_KEY = "CommentResponseSection";
        internal const string TOP_RESPONSE_SECTION_KEY = "TopResponse";

        //Allow Status updates from Reply Options
        internal const string ASSIGNMENT_RUN_URL_KEY = "AssignmentRunURL";
        internal const string ASSIGNMENT_RUN_LINK_KEY = "AssignmentRunLink";


        private static string COMMENT_RESPONSE_PATTERN = @"(?:.*?)---\sAdd\sComments\sBelow\s---(.*?)---\sAdd\sComments\sAbove\s---(?:.*?)";
        private static string INLINE_RESPONSE_PATTERN = @"(?:.*?)---\sReply\sBelow\sHere\s---(.*?)---\sReply\sAbove\sHere\s---(?:.*?)";
        private static string TOP_RESPONSE_PATTERN = @"(.*?)---\sReply\sAbove\sThis\sLine\s---(?:.*?)";

        const string GMAIL_TOP_RESPONSE_PATTERN = @"(.*\n*)On\s.*\s*<\w+(?:[-+.']\w+)*@\w+(?:[-.]\w+)*\.\w+(?:[-.]\w+)*>\s*wrote:\n*(.*)>\s---\sReply\sAbove\sThis\sLine\s---(?:.*)";
        const string OUTLOOK_TOP_RESPONSE_PATTERN = @"(.*?)\n\s* _____\s*\n\nFrom:\s.*?\nSent:\s.*?\nTo:\s.*?\nSubject:\s.*?\n(.*)---\sReply\sAbove\sThis\sLine\s---(?:.*)";
        const string YAHOO_TOP_RESPONSE_PATTERN = @"(.*?)\n________________________________\n\sFrom:\s.*?\nTo:\s.*?\nSent:\s.*?\nSubject:\s.*?\n(.*)---\sReply\sAbove\sThis\sLine\s---(?:.*)";
        const string WINMAIL_TOP_RESPONSE_PATTERN = @"(.*?)\n\s*\*From:\*\s.*?\n\*Sent:\*\s.*?\n\*To:\*\s.*?\n\*Subject:\*\s.*?\n(.*?)---\sReply\sAbove\sThis\sLine\s---(?:.*)";
        const string UNDERLINE_PATTERN = @"^_{2,50}$";
        const string FROM_LINE_PATTERN = @"^From:\s.*$";
        const string SENT_PATTERN = @"^Sent:\s.*$";
        const string TO_PATTERN = @"^To:\s.*$";
        const string SUBJECT_PATTERN = @"^Subject:\s.*$";
        const string SINGLE_BAD_SYMBOLE_PATTERN = @"^[^a-zA-Z0-9]{1}$";

        /// <summary>
        /// Returns a paragraph that says where the response can go
        /// </summary>
        /// <returns></returns>
        public static string GetInlineResponseSection()
        {
            return StringUtils.WrapInHtmlParagraph("--- Reply Below Here ---<br/>--- Reply Above Here ---");
        }

        /// <summary>
        /// Returns the section that says where comment can go
        /// </summary>
        /// <returns></returns>
        public static string GetInlineCommentSection(bool wrapInHtml = true)
        {
            string html = "--- Add Comments Below ---{0}--- Add Comments Above ---";
            if (wrapInHtml)
            {
                html = StringUtils.WrapInHtmlParagraph(string.Format(html, "<br/>"));
            }
            //this is on the mail to link, needs the mail line break (CRLF, as the body below) so it stays in mailto
            return string.Format(html, "\r\n");
        }


        /// <summary>
        /// Returns the text that says to reply above the line.
        /// </summary>
        /// <returns></returns>
        public static string GetTopResponseSection()
        {
            return "--- Reply Above This Line ---";

        }
        #endregion

        #region Helpers for Reply and Ask a Question
        /// <summary>
        /// Returns the ID section with the passed in id within it
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public static string GetIDSection(string id)
        {
            return string.Format("[{0}: {1}]", "ID", id);
        }

        public static string GetRespondToTaskLink(string assignmentId, string responseName)
        {
            string url = System.Web.HttpUtility.HtmlEncode(
                "?action=" + "Respond" + "&" +
                ASSIGNMENT_ID_KEY + "=" + assignmentId + "&" +
                RESPONSE_NAME_KEY + "=" + responseName);

            return StringUtils.WrapInHtmlParagraph(string.Format("<a href='{0}'>{1}</a>", PortalHelper.MakePortalUrl(url, false), responseName));
        }

        public static string GetRespondToTaskURL(string assignmentId, string responseName)
        {
            string url = System.Web.HttpUtility.HtmlEncode(
                "?action=" + "Respond" + "&" +
                ASSIGNMENT_ID_KEY + "=" + assignmentId + "&" +
                RESPONSE_NAME_KEY + "=" + responseName);

            return StringUtils.WrapInHtmlParagraph(string.Format("<a href='{0}'>{0}</a>", PortalHelper.MakePortalUrl(url, false)));
        }

        public static void HandleResponse(EmailData email, string flowWhenIdIsMissing = null, string flowWhenIdIsNotMatching = null, string flowWhenEmailDoesntMatchUser = null)
        {
            string id;
            string emailText;
            string emailWithoutID = email.Text;

            if (string.IsNullOrEmpty(email.Text) && !string.IsNullOrEmpty(email.HtmlText))
                emailWithoutID = StringUtils.GetAsciiText(email.HtmlText, false, true, true);

            bool handled = false;

            if (TryToGetIDFromEmail(emailWithoutID, out id, out emailText))
            {
                //need to impersonate...who are they
                log.Debug("Processing email reply, looking for account for {0}", email.From);

                Account userAccount = GetAccountUsingAnyEmail(email.From);

                if (userAccount != null)
                {
                    AbstractUserContext userContext = new SystemUserContext();

                    try
                    {
                        userContext = new ImpersonateUserContext(UserIdentifierType.AccountID, userAccount.AccountID, new SystemUserContext());
                    }
                    catch (Exception e)
                    {
                        log.Warn(e, "Could not create user context for userAccount = " + userAccount.AccountID);
                    }

                    using (UserContextHolder.Register(userContext))
                    {
                        foreach (var handler in EmailHandlerRegistry.Handlers)
                        {
                            try
                            {
                                if (handler.IsHandled(id))
                                {
                                    handled = true;

                                    if (handler.HandleFullReply)
                                    {
                                        handler.Handle(email, id, emailText, null);
                                        continue;
                                    }

                                    string comment = null;
                                    if (handler.HandleComments)
                                    {
                                        comment = ParseReplySectionForComment(emailText);
                                    }

                                    string body = ParseReplySection(emailText);
                                    handler.Handle(email, id, body, comment);
                                }
                            }
                            catch (Exception e)
                            {
                                throw new LoggedException(string.Format("Email Handler '{0}' failed to execute with Id: {1}", handler.GetType().FullName, id), e);
                            }
                        } // Foreach
                    } // End using

                    if (!handled && !string.IsNullOrEmpty(flowWhenIdIsNotMatching))
                    {
                        log.Debug("Email Handler ID is not matching. Starting flow: " + flowWhenIdIsNotMatching);
                        FlowEngine.Start(
                            flowWhenIdIsNotMatching,
                            new DataPair[] { new DataPair("Email Message", email) }
                        );
                    }
                }
                else
                {
                    log.WarnFilteredForDuplicates("An email reply was received for an assignment, but there is no account for this email address.");
                    if (!string.IsNullOrEmpty(flowWhenEmailDoesntMatchUser))
                    {
                        log.Debug("User cannot be mapped to account. Starting flow: " + flowWhenEmailDoesntMatchUser);
                        FlowEngine.Start(
                            flowWhenEmailDoesntMatchUser,
                            new DataPair[] { new DataPair("Email Message", email) }
                        );
                    }
                }
            }
            else if (!string.IsNullOrEmpty(flowWhenIdIsMissing))
            {
                log.Debug("Email Handler ID is missing. Starting flow: " + flowWhenIdIsMissing);
                FlowEngine.Start(
                    flowWhenIdIsMissing,
                    new DataPair[] { new DataPair("Email Message", email) }
                );
            }
        }

        private static Account GetAccountUsingAnyEmail(string emailAddressToFind)
        {
            Account userAccount = AccountService.Instance.GetByEmail(UserContextHolder.GetCurrent(), emailAddressToFind);

            if (userAccount == null)
            {
                userAccount = EmailAddressService.Instance.GetAccountOwnerOfEmail(UserContextHolder.GetCurrent(), emailAddressToFind);
            }
            return userAccount;
        }

        /// <summary>
        /// Takes in an email and checks it for the email ID section.  
        /// If it finds it then it returns the id and the rest of the email
        /// </summary>
        /// <param name="emailText"></param>
        /// <param name="id"></param>
        /// <param name="emailWithoutID"></param>
        private static bool TryToGetIDFromEmail(string emailText, out string id, out string emailWithoutID)
        {
            id = null;
            emailWithoutID = null;

            Regex IDRegex = new Regex(RESPONSE_ID_PATTERN, RegexOptions.IgnoreCase | RegexOptions.Singleline);
            if (IDRegex.IsMatch(emailText))
            {
                id = IDRegex.Match(emailText).Groups[2].Value.Trim();
                emailWithoutID = IDRegex.Replace(emailText, "$1$3");
                return true;
            }
            return false;

        }

        /// <summary>
        /// Takes in an email and parses it for text in between the comment section markers
        /// </summary>
        /// <param name="emailText"></param>
        /// <returns></returns>
        internal static string ParseReplySectionForComment(string emailText)
        {
            //This Uses RegexOptions.Singleline since we need to match things spanning lines
            Regex tmp = new Regex(COMMENT_RESPONSE_PATTERN, RegexOptions.Singleline);
            if (tmp.IsMatch(emailText))
            {
                return tmp.Match(emailText).Groups[1].Value.Trim();
            }
            return null;
        }

        /// <summary>
        /// Takes the email and parses it to get the area between the Inline/Top Section Markers
        /// </summary>
        /// <param name="emailText"></param>
        /// <returns></returns>
        internal static string ParseReplySection(string emailText)
        {
            // This Uses RegexOptions.Singleline since we need to match things spanning lines
            //These use RegexOptions.IgnoreCase because the marker casing may vary.
            Regex tmp = new Regex(INLINE_RESPONSE_PATTERN, RegexOptions.IgnoreCase | RegexOptions.Singleline);
            if (tmp.IsMatch(emailText))
            {
                return tmp.Match(emailText).Groups[1].Value.Trim();
            }


            //Handle Messages sent from mobile phones
            emailText = TryToRemoveTextInPattern(emailText, IPHONE_MSG_PATTERN);
            emailText = TryToRemoveTextInPattern(emailText, IPAD_MSG_PATTERN);
            emailText = TryToRemoveTextInPattern(emailText, WINMAIL_MSG_PATTERN);

            tmp = new Regex(WINMAIL_TOP_RESPONSE_PATTERN, RegexOptions.IgnoreCase | RegexOptions.Singleline);
            if (tmp.IsMatch(emailText))
            {
                return tmp.Replace(emailText, "$1\n$2");
            }

            tmp = new Regex(GMAIL_TOP_RESPONSE_PATTERN, RegexOptions.IgnoreCase | RegexOptions.Singleline);
            if (tmp.IsMatch(emailText))
            {
                return tmp.Replace(emailText, "$1\n$2");
            }

            tmp = new Regex(OUTLOOK_TOP_RESPONSE_PATTERN, RegexOptions.IgnoreCase | RegexOptions.Singleline);
            if (tmp.IsMatch(emailText))
            {
                return tmp.Replace(emailText, "$1\n$2");
            }

            tmp = new Regex(YAHOO_TOP_RESPONSE_PATTERN, RegexOptions.IgnoreCase | RegexOptions.Singleline);
            if (tmp.IsMatch(emailText))
            {
                return tmp.Replace(emailText, "$1\n$2");
            }

            tmp = new Regex(TOP_RESPONSE_PATTERN, RegexOptions.IgnoreCase | RegexOptions.Singleline);
            if (tmp.IsMatch(emailText))
            {
                //have to handle this one different, since we should not break lines up
                // this is the quoted response
                string emailBody = tmp.Match(emailText).Groups[1].Value.Trim();
                if (!string.IsNullOrWhiteSpace(emailBody))
                {
                    //we need to strip off the redundant "From: foo" stuff.
                    string[] emailLines = emailBody.Split(new[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries);

                    StringBuilder strippedEmailText = new StringBuilder();
                    foreach (var line in emailLines)
                    {
                        if (!string.IsNullOrWhiteSpace(line))
                        {
                            if (!Matches(line, 
                                    UNDERLINE_PATTERN, 
                                    FROM_LINE_PATTERN,
                                    TO_PATTERN,SENT_PATTERN, 
                                    SUBJECT_PATTERN, 
                                    SINGLE_BAD_SYMBOLE_PATTERN))
                                strippedEmailText.Append(strippedEmailText.Length > 0 ? "\n" : string.Empty).Append(line);
                        }
                    }

                    return strippedEmailText.ToString();
                }
            }

            return null;
        }


        static bool Matches(string text, params string[] patterns)
        {
            foreach (var pattern in patterns)
            {
                Regex tmp = new Regex(pattern, RegexOptions.IgnoreCase | RegexOptions.Singleline);
                if (tmp.IsMatch(text))
                    return true;
            }

            return false;
        }

        static string TryToRemoveTextInPattern(string text, string pattern)
        {
            Regex tmp = new Regex(pattern, RegexOptions.IgnoreCase | RegexOptions.Singleline);
            if (tmp.IsMatch(text))
                return tmp.Replace(text, "$1$2");

            return text;
        }
        #endregion

        #region Link Names

        internal static string GetOldRespondToTaskLinkName(string responseName)
        {
            return string.Format("LinkFor{0}Response", responseName);
        }

        internal static string GetRespondToTaskLinkName(string responseName)
        {
            return string.Format("Link For {0} Response", responseName);
        }
        internal static string GetRespondToTaskURLName(string responseName)
        {
            return string.Format("URL For {0} Response", responseName);
        }
        internal static string GetMailToRespondToTaskLinkName(string responseName)
        {
            return string.Format("Mail to Link For {0} Response", responseName);
        }
        #endregion

        #region Mail To Links

        public static string GetMailToRespondToTaskLink(string assignmentId, string responseName, string emailTo, string emailTitle, bool inlineComment)
        {
            string body = string.Format(bodyText, responseName, GetIDSection(assignmentId));
            if (inlineComment)
            {
                body = GetInlineCommentSection(false) + body;
            }

            return StringUtils.WrapInHtmlParagraph(string.Format(
                    @"<a href='mailto:{0}?subject={1}&body={2}'>Click to Send {3}</a>",
                    emailTo, EmbeddedEmailLinkFormat(emailTitle), EmbeddedEmailLinkFormat(body), responseName));
        }

        static string bodyText = "\r\n\r\n** Do Not Edit Below Here **\r\n--- Reply Below Here ---\r\n{0}\r\n--- Reply Above Here --- \r\n{1}\r\n            ";

        private static string EmbeddedEmailLinkFormat(string emailTitle)
        {
            return System.Web.HttpUtility.UrlEncode(emailTitle).Replace('+', ' ');
        }

        #endregion

    }
}
