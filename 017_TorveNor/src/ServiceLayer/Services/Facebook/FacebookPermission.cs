/*
 * A set of Facebook permission flags, combined with bitwise OR and passed as the scope to
 * IFacebookService.GetAuthorizationUri.
 */
namespace TorveNor.ServiceLayer.Services.Facebook
{
	/// <summary>
	/// Each nonzero member is a distinct power of two from 2^0 to 2^59, so combinations never
	/// collide; for example, user_about_me | email is 1 + 4398046511104 = 4398046511105.
	/// </summary>
	[System.Flags]
	public enum FacebookPermission : ulong
	{
		/// <summary>
		/// Zero sets no bit, so it is the value of an empty combination, and HasFlag(basic) is true
		/// for every value.
		/// </summary>
		basic = 0,
		user_about_me = 1,
		friends_about_me = 2,
		user_activities = 4,
		friends_activities = 8,
		user_birthday = 16,
		friends_birthday = 32,
		user_education_history = 64,
		friends_education_history = 128,
		user_events = 256,
		friends_events = 512,
		user_groups = 1024,
		friends_groups = 2048,
		user_hometown = 4096,
		friends_hometown = 8192,
		user_interests = 16384,
		friends_interests = 32768,
		user_likes = 65536,
		friends_likes = 131072,
		user_location = 262144,
		friends_location = 524288,
		user_notes = 1048576,
		friends_notes = 2097152,
		user_online_presence = 4194304,
		friends_online_presence = 8388608,
		user_photo_video_tags = 16777216,
		friends_photo_video_tags = 33554432,
		user_photos = 67108864,
		friends_photos = 134217728,
		user_relationships = 268435456,
		friends_relationships = 536870912,
		user_relationship_details = 1073741824,
		/// <summary>
		/// 2^31 is the first value past int range; values reach 2^59, beyond uint as well, which is
		/// why the base type is ulong.
		/// </summary>
		friends_relationship_details = 2147483648,
		user_religion_politics = 4294967296,
		friends_religion_politics = 8589934592,
		user_status = 17179869184,
		friends_status = 34359738368,
		user_videos = 68719476736,
		friends_videos = 137438953472,
		user_website = 274877906944,
		friends_website = 549755813888,
		user_work_history = 1099511627776,
		friends_work_history = 2199023255552,
		email = 4398046511104,
		read_friendlists = 8796093022208,
		manage_friendlists = 17592186044416,
		read_insights = 35184372088832,
		read_mailbox = 70368744177664,
		read_requests = 140737488355328,
		read_stream = 281474976710656,
		xmpp_login = 562949953421312,
		ads_management = 1125899906842624,
		user_checkins = 2251799813685248,
		friends_checkins = 4503599627370496,
		publish_stream = 9007199254740992,
		create_event = 18014398509481984,
		rsvp_event = 36028797018963968,
		sms = 72057594037927936,
		offline_access = 144115188075855872,
		publish_checkins = 288230376151711744,
		/// <summary>
		/// The highest bit used is 2^59; bits 60 to 63 stay free.
		/// </summary>
		manage_pages = 576460752303423488
	}
}
