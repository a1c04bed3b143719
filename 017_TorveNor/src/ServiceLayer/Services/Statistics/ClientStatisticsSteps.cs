/*
 * Provides flow steps, auto-registered under System, Advanced and Client Statistics, that build a
 * ClientStatistic record and queue it with ClientStatisticService.QueueClientStats. The
 * current-user variants take the email address and account ID from the root user context and throw
 * when there is none. The other variants take the identity from their arguments. Every path ends
 * in one of two identical queueing bodies, which stamp the record with the current time and pass
 * along the root user context. Only the second of those bodies is registered as a step, under its
 * own title.
 */
using TorveNor;
using TorveNor.Design.Flow;
using TorveNor.Design.Flow.StepImplementations;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using TorveNor.Utilities;
using System;

namespace TorveNor.ServiceLayer.Services.Statistics
{
    [ShapeImageAndColorProvider(null, "plain|spreadsheed_chart.svg")]
    [AutoRegisterMethodsOnClass(true, "System", "Advanced", "Client Statistics")]
    public static class ClientStatisticsSteps
    {
        /// <summary>
        /// Uses the root context's account for identity and sends no session ID and a time of 0.
        /// </summary>
        public static void RecordStatisticsForCurrentUser(string applicationName, string sectionName, string subSectionName, string actionName)
        {
            AbstractUserContext userContext = UserContextHolder.GetRootUserContext();
            if (userContext == null)
            {
                throw new LoggedException("No user context");
            }

            RecordStatisticsWithTimeAndSession(
                userContext.GetAccount().EmailAddress,
                userContext.GetAccount().AccountID,
                null,
                applicationName,
                sectionName,
                subSectionName,
                actionName,
                0);
        }

        /// <summary>
        /// Checks for no user context, so identity comes only from the arguments; a null email or
        /// ID is passed on unchanged.
        /// </summary>
        public static void RecordStatistics(string emailAddress, string accountId, string applicationName, string sectionName, string subSectionName, string actionName)
        {
            RecordStatisticsWithTimeAndSession(
                emailAddress,
                accountId,
                null,
                applicationName,
                sectionName,
                subSectionName,
                actionName,
                0);
        }

        /// <summary>
        /// Same as RecordStatisticsForCurrentUser, except that the caller's elapsed seconds are
        /// passed through instead of 0.
        /// </summary>
        public static void RecordStatisticsWithTimeForCurrentUser(string applicationName, string sectionName, string subSectionName, string actionName, int timeTakenInSeconds)
        {
            AbstractUserContext userContext = UserContextHolder.GetRootUserContext();
            if (userContext == null)
            {
                throw new LoggedException("No user context");
            }

            RecordStatisticsWithTimeAndSession(
                userContext.GetAccount().EmailAddress,
                userContext.GetAccount().AccountID,
                null,
                applicationName,
                sectionName,
                subSectionName,
                actionName,
                timeTakenInSeconds);
        }

        /// <summary>
        /// Kept out of the auto-registered steps, so flows reach it only through the wrappers
        /// above.
        /// </summary>
        [ExcludeMethodOnAutoRegister]
        public static void RecordStatisticsWithTimeAndSession(string emailAddress, string userId, string sessionId, string applicationName, string sectionName, string subSectionName, string actionName, int timeTakenInSeconds)
        {
            // DateTime is set when the record is queued, not when the recorded action happened.
            ClientStatisticService.QueueClientStats(UserContextHolder.GetRootUserContext(), new ClientStatistic
            {
                EmailAddress = emailAddress,
                UserId = userId,
                SessionId = sessionId,
                ApplicationName = applicationName,
                SubSectionName = subSectionName,
                SectionName = sectionName,
                ActionName = actionName,
                TimeTakenInSeconds = timeTakenInSeconds,
                DateTime = DateUtilities.Now()
            });
        }

        /// <summary>
        /// Same body as the method above, exposed as a step titled "Record Statistics [Time And
        /// Session]" under Integration and Client Statistics.
        /// </summary>
        [AutoRegisterMethod("Record Statistics [Time And Session]", new string[] { "Integration", "Client Statistics" }, false)]
        public static void RecordStatisticsWithTimeAndSession2(string emailAddress, string accountId, string sessionId, string applicationName, string sectionName, string subSectionName, string actionName, int timeTakenInSeconds)
        {
            ClientStatisticService.QueueClientStats(UserContextHolder.GetRootUserContext(), new ClientStatistic
            {
                EmailAddress = emailAddress,
                UserId = accountId,
                SessionId = sessionId,
                ApplicationName = applicationName,
                SubSectionName = subSectionName,
                SectionName = sectionName,
                ActionName = actionName,
                TimeTakenInSeconds = timeTakenInSeconds,
                DateTime = DateUtilities.Now()
            });
        }
    }
}
