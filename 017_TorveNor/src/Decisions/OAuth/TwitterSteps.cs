/*
 * Twitter REST calls exposed as flow steps under Communication, Notification and Twitter. Each
 * step loads the stored OAuth token by id through a shared static ORM. It builds the request URL
 * from the API base and an action path, then passes both to OAuth1Utility.oAuthWebRequest. The
 * read steps turn the JSON response into Tweet objects with Json.NET. The post, destroy and
 * retweet steps ignore whatever the request returns.
 */
using Decisions.OAuth.FolderBehaviors;
using TorveNor;
using TorveNor.Design.Flow;
using TorveNor.Design.Flow.StepImplementations;
using TorveNor.Design.Properties.Attributes;
using TorveNor.Data;
using TorveNor.Data.ORMapper;
using TorveNor.ServiceLayer.Services.Twitter;
using TorveNor.OAuth;
using Newtonsoft.Json;
using System;

namespace Decisions.OAuth
{
    [AutoRegisterMethodsOnClass(true, new string[] { "Communication", "Notification", "Twitter" })]
    [ShapeImageAndColorProvider(null, "social-media-logos|008-twitter.svg")]
    public class TwitterSteps
    {
        #region Fields and Properties
        private static Log LOG = new Log("Twitter");

        private static String TwitterAPIUrl = "https://api.twitter.com/1.1/";
        // Shared by every step; GetTokenById fetches tokens by primary key through it.
        private static ORM<OAuthToken> tokenORM = new ORM<OAuthToken>();
        #endregion

        private static OAuthToken GetTokenById(string tokenId)
        {
            return tokenORM.Fetch(tokenId);
        }

        private static string GetTwitterURLForAction(string action)
        {
            // No need to add the .json but Accept the default behavior of adding the .json if clients such .json
            return String.Format("{0}{1}{2}", TwitterAPIUrl,
                                              action,
                                              action.EndsWith(".json") ? String.Empty : ".json");
        }

        [ExcludeMethodAsDefault]
        public void PostTweet(string tweet, [TokenPicker] string tokenId)
        {
            // The tweet text is sent in the body argument as the status value. This call uses the
            // overload without the trailing query argument.
            OAuth1Utility.oAuthWebRequest("POST", GetTwitterURLForAction("statuses/update"), String.Empty, "status=" + tweet, GetTokenById(tokenId));
        }

        [ExcludeMethodAsDefault]
        public static Tweet[] GetUserTimeLine(string screenName, [TokenPicker]string tokenId)
        {
            // Here the body is null and screen_name is passed as the query argument, the reverse
            // of PostTweet.
            return JsonConvert.DeserializeObject<Tweet[]>(OAuth1Utility.oAuthWebRequest("GET", GetTwitterURLForAction("statuses/user_timeline"), String.Empty, null, GetTokenById(tokenId), "screen_name=" + screenName));
        }

        [ExcludeMethodAsDefault]
        public static Tweet[] GetMentions([TokenPicker]string tokenId)
        {
            // The query is empty, so only the token decides whose mentions come back.
            return JsonConvert.DeserializeObject<Tweet[]>(OAuth1Utility.oAuthWebRequest("GET", GetTwitterURLForAction("statuses/mentions_timeline"), String.Empty, null, GetTokenById(tokenId), String.Empty));
        }

        [ExcludeMethodAsDefault]
        public static Tweet[] GetRetweetsOfTweet([TokenPicker]string tokenId, string tweetId)
        {
            // The tweet id becomes a path segment before the suffix, so id 123 gives
            // statuses/retweets/123.json.
            return JsonConvert.DeserializeObject<Tweet[]>(OAuth1Utility.oAuthWebRequest("GET", GetTwitterURLForAction("statuses/retweets/" + tweetId), String.Empty, null, GetTokenById(tokenId), String.Empty));
        }

        [ExcludeMethodAsDefault]
        public static Tweet GetTweet([TokenPicker]string tokenId, string tweetId)
        {
            return JsonConvert.DeserializeObject<Tweet>(OAuth1Utility.oAuthWebRequest("GET", GetTwitterURLForAction("statuses/show/" + tweetId), String.Empty, null, GetTokenById(tokenId), String.Empty));
        }

        [ExcludeMethodAsDefault]
        public static void DestroyTweet([TokenPicker]string tokenId, string tweetId)
        {
            // Destroy and retweet are both POSTs with a null body and an empty query, so the tweet
            // id is carried only in the path.
            OAuth1Utility.oAuthWebRequest("POST", GetTwitterURLForAction("statuses/destroy/" + tweetId), String.Empty, null, GetTokenById(tokenId), String.Empty);
        }

        [ExcludeMethodAsDefault]
        public static void RetweetTweet([TokenPicker]string tokenId, string tweetId)
        {
            OAuth1Utility.oAuthWebRequest("POST", GetTwitterURLForAction("statuses/retweet/" + tweetId), String.Empty, null, GetTokenById(tokenId), String.Empty);
        }
    }
}
