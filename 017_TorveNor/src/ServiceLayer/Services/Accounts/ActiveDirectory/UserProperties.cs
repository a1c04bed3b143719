/*
 * Collects the LDAP attribute names used to read or write directory user objects, plus the
 * userAccountControl bit values, as compile-time constants so callers share one spelling of each
 * name. Being const, each value is inlined into callers when they compile, so a changed value
 * needs those callers rebuilt.
 */
using System.Linq;

namespace TorveNor.ServiceLayer.Services.Accounts.ActiveDirectory
{
    public class UserProperties
    {
        /// <summary>
        /// Holds a bit field; the FLAG_ constants below are single bits in it and are combined with
        /// bitwise OR.
        /// </summary>
        public const string ACCOUNTCONTROL = "userAccountControl";
        public const string ASSISTANT = "assistant";
        public const string CELLPHONE = "mobile";
        public const string CHANGED = "whenChanged";
        public const string CITY = "l";
        public const string COUNTY = "co";
        public const string COMMONNAME = "cn";
        public const string COMPANY = "company";
        public const string CREATED = "whenCreated";
        public const string DEPARTMENT = "department";
        public const string DEPARTMENT_NUMBER = "departmentNumber";
        public const string DESCRIPTION = "description";
        public const string DIRECT_REPORT = "directReports";
        public const string DISTINGUISHEDNAME = "distinguishedName";
        public const string EMAILADDRESS = "mail";
        public const string EMPLOYEEID = "employeeId";
        public const string FAXNUMBER = "facsimileTelephoneNumber";
        public const string FIRSTNAME = "givenName";
        public const string FULLDISPLAYNAME = "displayName";
        public const string HOMEDIRECTORY = "homeDirectory";
        public const string HOMEDRIVE = "homeDrive";
        public const string HOMEPHONE = "homePhone";
        public const string LASTNAME = "sn";
        public const string LOGONCOUNT = "logonCount";
        public const string MEMBEROF = "memberOf";
        public const string MANAGER = "manager";
        public const string MEMBER = "member";
        public const string MIDDLEINITAL = "initials";
        /// <summary>
        /// Active Directory returns large multi-valued attributes in slices named like
        /// member;range=0-1499. A reader matches this prefix to find the slice, then asks for the
        /// next range until the server marks the last one with an asterisk end, as in
        /// member;range=1500-*.
        /// </summary>
        public const string MEMBER_RANGE_PREFIX = "member;range=";
        public const string NOTES = "info";
        public const string NAME = "Name";
        public const string OBJECTGUID = "objectGuid";
        public const string OBJECTSID = "objectSid";
        public const string OFFICE = "physicalDeliveryOfficeName";
        public const string PASSWORDLASTSET = "pwdLastSet";
        public const string POBOX = "postOfficeBox";
        public const string PROFILEPATH = "profilePath";
        public const string SAMACCOUNTNAME = "sAMAccountName";
        public const string SCRIPTPATH = "scriptPath";
        public const string STATE = "st";
        public const string STREETADDRESS = "streetAddress";
        public const string TITLE = "title";
        public const string TELEPHONE_NUMBER = "telephoneNumber";
        /// <summary>
        /// tokenGroups is computed by the directory on request and is returned only when the object
        /// is read with base scope.
        /// </summary>
        public const string TOKENGROUPS = "tokenGroups";
        public const string USN_CHANGED = "USNChanged";

        //phone numbers
        public const string HOME_PHONE = "homePhone";
        public const string OTHER_HOME_PHONE = "otherHomePhone";
        public const string PAGER = "pager";
        public const string OTHER_PAGERS = "otherPager";
        public const string MOBILE = "mobile";
        public const string MOBILE_LIST = "otherMobile";
        public const string IP_PHONE = "ipPhone";
        public const string OTHER_IP_PHONE = "otherIpPhone";
        public const string OTHER_FAX_NUMBERS = "otherFacsimileTelephoneNumber";
        public const string OTHER_TELEPHONE = "otherTelephone";

        public const string USERPRINCIPALNAME = "userPrincipalName";

        public const string ZIPCODE = "postalCode";

        /// <summary>
        /// A normal enabled account is 512; 512 | 65536 = 66048 also keeps its password from
        /// expiring, and 512 | 2 = 514 marks it disabled.
        /// </summary>
        public const int FLAG_DISABLEACCOUNT = 2;
        public const int FLAG_NORMALACCOUNT = 512;
        public const int FLAG_DONTEXPIREPASSWORD = 65536;

        public const string OBJECTGUIDSTRING = "objectGuidString";
        public const string OBJECTSIDSTRING = "objectSidString";
        public const string PATH = "Path";

        // adopting from OpenLDAP
        public const string ENTRYDN = "entryDN";

        public const string MODIFYTIMESTAMP = "modifyTimestamp";
        public const string UID = "uid";
    }
}
