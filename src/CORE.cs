/*
 * Shared core helpers and data types. The Extensions class supplies string, JSON-property, enum,
 * exception and user time-zone helpers. FileStorage builds the camel-cased, indented Newtonsoft
 * settings used to serialize, deserialize, clone and persist objects, with relative paths resolved
 * against the running assembly's folder. The info classes carry users, roles, sessions, passwords
 * and notification preferences, and PasswordPolicyInfo checks a candidate password against its own
 * settings. CommandLog persists its own state through FileStorage into a pending file and appends
 * log lines after it: callers use Start first, then the setters and Log methods, and Finish last.
 */
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using CORE.Interfaces;

namespace CORE
{
    public class ApplicationInfo
    {
        public int Id { get; set; }
        public string Name { get; set; } 
    }

    public class ErrorLogInfo
    {
        public string From { get; set; }
        public string Subject { get; set; }
        public string Message { get; set; }
    }

    /// <summary>
    /// Extension helpers used across the core types; the JSON ones try several casings of a
    /// property name so that camel-cased and title-cased payloads resolve the same way.
    /// </summary>
    public static class Extensions
    {  
        /// <summary>
        /// Removes hyphens, parentheses, spaces and periods and keeps every other character, so
        /// "(12) 345-6.7" becomes "1234567".
        /// </summary>
        public static string StripMask(this string value)
        {
            value = value.Replace("-", "").Replace(")", "").Replace("(", "").Replace(" ", "").Replace(".", "");
            return value;
        }

        /// <summary>
        /// Looks up the name exactly, then with a lower-case first letter, then with an upper-case
        /// first letter, and returns the first match. For "firstName" on an object keyed
        /// "FirstName", the third lookup matches. It returns null when no form exists.
        /// </summary>
        public static JToken Get(this JObject jo, string propertyName)
        {
            if (jo.ContainsKey(propertyName))
            {
                return jo[propertyName];
            }
            var lpn = propertyName.ToLowerCamelCase();
            if (jo.ContainsKey(lpn))
            {
                return jo[lpn];
            }
            var tpn = propertyName.ToTitleCase();
            if (jo.ContainsKey(tpn))
            { 
                return jo[tpn];
            }
            return null;
        }
          
        /// <summary>
        /// Uses the same three-step lookup as Get so an existing key is overwritten in its stored
        /// casing. When none of the three forms exists, the property is added under the name
        /// exactly as passed, which can create a casing the object did not have before.
        /// </summary>
        public static void Set(this JObject jo, string propertyName, JToken value)
        {
            if (jo.ContainsKey(propertyName))
            {
                jo[propertyName] = value;
                return;
            }
            var lpn = propertyName.ToLowerCamelCase();
            if (jo.ContainsKey(lpn))
            {
                jo[lpn] = value;
                return;
            }
            var tpn = propertyName.ToTitleCase();
            if (jo.ContainsKey(tpn))
            {
                jo[tpn] = value;
                return;
            }

            jo.Add(propertyName, value);
        }

        /// <summary>
        /// Only the first character is lowered and the rest is kept, so "FirstName" becomes
        /// "firstName"; an empty string throws because there is no character at index 0.
        /// </summary>
        public static string ToLowerCamelCase(this string text) => $"{char.ToLowerInvariant(text[0])}{text.Substring(1)}";
           

        /// <summary>
        /// Lower-cases the whole string first, so existing capitals are not kept: "hELLO wORLD"
        /// becomes "Hello World" under the current thread's culture.
        /// </summary>
        public static string ToProperCase(this string text) {
            return System.Threading.Thread.CurrentThread.CurrentCulture.TextInfo.ToTitleCase(text.ToLower());
        }
         

        /// <summary>
        /// Only the first character is upper-cased, so "firstName" becomes "FirstName". Unlike
        /// ToProperCase, it leaves later words untouched.
        /// </summary>
        public static string ToTitleCase(this string text) => $"{char.ToUpperInvariant(text[0])}{text.Substring(1)}";
            
          
        /// <summary>
        /// With obj = null and defaultValue 5 this returns 5; with obj = 3 it returns 3. When no
        /// default is given, it falls back to default(T), such as 0 for int.
        /// </summary>
        public static T DefaultIfNull<T>(this T? obj, T defaultValue = default(T)) where T : struct
        {
            return obj.HasValue ? obj.GetValueOrDefault() : defaultValue;
        }

        /// <summary>
        /// Enum.GetName returns null for a value that matches no single defined member, for example
        /// a combination of flags.
        /// </summary>
        public static string EnumToString(this Enum obj)
        {
            return Enum.GetName(obj.GetType(), obj);
        }
           
        /// <summary>
        /// Follows InnerException down to the deepest exception in the chain; an exception with no
        /// inner one is returned itself.
        /// </summary>
        public static Exception GetInnerException(this Exception ex)
        {
            var retEx = ex;
            while (retEx.InnerException != null)
                retEx = retEx.InnerException;

            return retEx;
        }
         

        /// <summary>
        /// Moves a date into the user's zone. The user string is parsed as a date-time with an
        /// offset, and only that offset is used. Null or empty zones, DateTime.MinValue and any
        /// parse or conversion failure return the input unchanged.
        /// </summary>
        public static DateTime ToUserTimeZone(this DateTime dateTime, string userTimeZone)
        {
            try
            {
                if (string.IsNullOrEmpty(userTimeZone)) return dateTime;
                if (dateTime == DateTime.MinValue) return dateTime;

                // Single quotes are stripped before parsing. Of the parsed value only its Offset
                // is used below.
                DateTimeOffset localTime = DateTimeOffset.Parse(userTimeZone.Replace("'", "")); // your time with offset
                // ToUniversalTime treats Local and Unspecified values as machine-local time. With
                // an offset of -05:00, a UTC value of 12:00 becomes 07:00.
                var utcDateTime = dateTime.ToUniversalTime();
                var ret = utcDateTime + localTime.Offset;

                return ret;
            }
            catch (Exception)
            {
                return dateTime;
            }
        }

        /// <summary>
        /// Same result as ToUserTimeZone; it delegates with the same arguments.
        /// </summary>
        public static DateTime AdjustUserTimeZone(this DateTime dateTime, string userTimeZone)
        {
            return dateTime.ToUserTimeZone(userTimeZone);
        }

        /// <summary>
        /// Inverse of ToUserTimeZone, with the same guards and fallbacks. For a UTC value of 07:00
        /// and an offset of -05:00, subtracting the offset gives 12:00.
        /// </summary>
        public static DateTime ReduceUserTimeZone(this DateTime dateTime, string userTimeZone)
        {
            try
            {
                if (string.IsNullOrEmpty(userTimeZone)) return dateTime;
                if (dateTime == DateTime.MinValue) return dateTime;

                DateTimeOffset localTime = DateTimeOffset.Parse(userTimeZone.Replace("'", "")); // your time with offset
                var utcDateTime = dateTime.ToUniversalTime();
                var ret = utcDateTime - localTime.Offset;

                return ret;
            }
            catch (Exception)
            {
                return dateTime;
            }
        }  
    }

    /// <summary>
    /// Central JSON and file helper. Every serialization path here uses camel-case property names,
    /// indented output, ISO dates and round-trip time-zone handling, and relative file paths
    /// resolve against the assembly folder.
    /// </summary>
    public static class FileStorage
    {
        /// <summary>
        /// Points Newtonsoft's global defaults at a factory, so later JsonConvert calls made
        /// without explicit settings also use this class's settings.
        /// </summary>
        public static  void SetDefaultSerialization()
        {
            Newtonsoft.Json.JsonConvert.DefaultSettings = () => FileStorage.SerializerSettings;
        }

        /// <summary>
        /// Folder of the executing assembly taken from its CodeBase URI.
        /// </summary>
        public static string CurrentAppPath
        {
            get {
                string appPath = Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().CodeBase);
                // Path.GetDirectoryName leaves the URI scheme in front of the path. A value
                // beginning "file:\" loses six characters and any other "file:" prefix loses five,
                // leaving a plain file-system path.
                if (appPath.StartsWith("file:")) appPath = appPath.Substring(appPath.StartsWith(@"file:\") ? 6 : 5);
                return appPath;
            }
        }

        /// <summary>
        /// Serializes obj to JSON and overwrites filePath with it, creating the target directory
        /// first.
        /// </summary>
        public static void DumpToFile(string filePath, object obj)
        {
            // A path without a colon counts as relative and is placed under CurrentAppPath; one
            // with a drive colon is used as given.
            if (!filePath.Contains(":")) filePath = Path.Combine(CurrentAppPath, filePath);
            var dir = Path.GetDirectoryName(filePath);
            if (!Directory.Exists(dir)) Directory.CreateDirectory(dir);

            // Serialization happens once before the loop, so only the file write is retried.
            var serialized = Serialize(obj);
            var retryCount = 0;
            // The write is retried while the file is locked or otherwise fails. Each failure waits
            // 500 ms, and the eleventh failure rethrows, after ten waits of about five seconds in
            // total.
            while (true)
            {
                try
                {
                    File.WriteAllText(filePath, serialized);
                }
                catch
                {
                    retryCount++;
                    if (retryCount > 10) throw;
                    System.Threading.Tasks.Task.Delay(500).Wait();
                    continue;
                }
                break;
            }
        }

        /// <summary>
        /// Uses the same relative-path rule as DumpToFile. A missing file yields default(T), which
        /// is null for reference types, instead of an exception.
        /// </summary>
        public static T LoadFromFile<T>(string filePath)
        {
            if (!filePath.Contains(":")) filePath = Path.Combine(CurrentAppPath, filePath);

            string file = filePath;
            if (!File.Exists(file)) return default(T);

            string data = File.ReadAllText(file);

            var ret = Deserialize<T>(data);
            return ret;
        }
         

        public static void DeleteFile(string filePath)
        {
            File.Delete(filePath);
        }

        /// <summary>
        /// A fresh settings object is built on every read, so a caller that changes one instance
        /// does not affect the defaults installed by SetDefaultSerialization.
        /// </summary>
        public static Newtonsoft.Json.JsonSerializerSettings SerializerSettings
        {
            get
            {
                var settings = new Newtonsoft.Json.JsonSerializerSettings();
                settings.ContractResolver = new Newtonsoft.Json.Serialization.CamelCasePropertyNamesContractResolver();
                settings.Formatting = Newtonsoft.Json.Formatting.Indented;
                settings.DateFormatHandling = Newtonsoft.Json.DateFormatHandling.IsoDateFormat;
                settings.DateTimeZoneHandling = Newtonsoft.Json.DateTimeZoneHandling.RoundtripKind;
                return settings;
            }
        }

        /// <summary>
        /// Serializer instance with the same options as SerializerSettings, for APIs such as
        /// JObject.FromObject that take a JsonSerializer. It is also built anew on each read.
        /// </summary>
        public static Newtonsoft.Json.JsonSerializer Serializer
        {
            get
            {
                var settings = new Newtonsoft.Json.JsonSerializer();
                settings.ContractResolver = new Newtonsoft.Json.Serialization.CamelCasePropertyNamesContractResolver();
                settings.Formatting = Newtonsoft.Json.Formatting.Indented;
                settings.DateFormatHandling = Newtonsoft.Json.DateFormatHandling.IsoDateFormat;
                settings.DateTimeZoneHandling = Newtonsoft.Json.DateTimeZoneHandling.RoundtripKind;
                return settings;
            }
        }
 

        /// <summary>
        /// Text whose first character is not "{", such as an array, a scalar or JSON with leading
        /// whitespace, goes straight to JsonConvert with the shared settings.
        /// </summary>
        public static T Deserialize<T>(string dataString)
        { 
            if (!dataString.StartsWith("{"))
            {
                return Newtonsoft.Json.JsonConvert.DeserializeObject<T>(dataString, FileStorage.SerializerSettings);
            }
            //The serializer doesn't capture strict MS formats.Specifically, DateTimes come in here looking like:
            //"StatusChangeDate": "/Date(1547679069000)/",
            //So this:
            var jObj = Newtonsoft.Json.Linq.JObject.Parse(dataString);
            // Converting to a dictionary and back through Serializer passes every top-level value
            // through the shared date and naming settings before the final conversion to T.
            var jContainer = jObj.ToObject<Dictionary<string, object>>();
            // The rebuilt object has camel-cased keys from the contract resolver, so the ToObject
            // call below depends on Newtonsoft's case-insensitive property matching to fill T.
            jObj = JObject.FromObject(jContainer, Serializer);  

            return jObj.ToObject<T>();
        }

        public static string Serialize(object obj)
        {

            return SerializeJson(obj);
        }

        /// <summary>
        /// Serialize delegates here, so both produce the same indented camel-case text.
        /// </summary>
        public static string SerializeJson(object obj )
        {
            return Newtonsoft.Json.JsonConvert.SerializeObject(obj, FileStorage.SerializerSettings);
        }

        /// <summary>
        /// The untyped overload uses JsonConvert's global defaults, which are this class's settings
        /// only after SetDefaultSerialization has run.
        /// </summary>
        public static object DeserializeJson(string jsonText)
        {
            var ret = Newtonsoft.Json.JsonConvert.DeserializeObject (jsonText);
            return ret;
        }

        public static T DeserializeJson<T>(string jsonText)
        {
            // A requested JObject goes through Deserialize so that an object payload is normalized
            // there as well.
            if (typeof(T) == typeof(Newtonsoft.Json.Linq.JObject)) return Deserialize<T>(jsonText);
            var ret = Newtonsoft.Json.JsonConvert.DeserializeObject<T>(jsonText, FileStorage.SerializerSettings);
            return ret;
        }

        /// <summary>
        /// Deep-copies by round-tripping through JSON tokens. String input is treated as JSON text,
        /// as an array if it starts with "[" and otherwise as an object. Any other input is
        /// converted with JObject.FromObject, so it must serialize to a JSON object.
        /// </summary>
        public static TCloneObjectType CloneAs<TCloneObjectType>(object cloneObject)
        {
            if (cloneObject.GetType() == typeof(string))
            {
                if (cloneObject.ToString().StartsWith("[")) return JArray.Parse(cloneObject.ToString()).ToObject<TCloneObjectType>();
                return JObject.Parse(cloneObject.ToString()).ToObject<TCloneObjectType>();
            }
            return JObject.FromObject(cloneObject).ToObject<TCloneObjectType>();
        }

        /// <summary>
        /// Same as CloneAs for string input. Non-string input goes through JArray.FromObject, so it
        /// must serialize to a JSON array, such as a list.
        /// </summary>
        public static TCloneObjectType CloneArrayAs<TCloneObjectType>(object cloneObject)
        {
            if (cloneObject.GetType() == typeof(string))
            {
                if (cloneObject.ToString().StartsWith("[")) return JArray.Parse(cloneObject.ToString()).ToObject<TCloneObjectType>();
                return JObject.Parse(cloneObject.ToString()).ToObject<TCloneObjectType>();
            }
            return JArray.FromObject(cloneObject).ToObject<TCloneObjectType>();
        }
         

       
        /// <summary>
        /// Each read creates a new en-US culture, so formatting here does not follow the machine or
        /// thread culture.
        /// </summary>
        public static IFormatProvider FormatProvider => new System.Globalization.CultureInfo("en-US");
        public static System.Globalization.CultureInfo Culture => new System.Globalization.CultureInfo("en-US");
    }

    /// <summary>
    /// used by the notification queue repo
    /// </summary>
    public class NotificationInfo : Repositories.BaseRepositoryItem
    {
        /// <summary>
        /// the related notifications [key]:[id]
        /// /// </summary>
        public Dictionary<string, string> AttachedToEntities { get; set; }
        public DateTime TimeToSend { get; set; }
        public Enums.NotificationType Type { get; set; }
        /// <summary>
        /// Teh name of the template in the Email template repo -- falls back to event name
        /// </summary>
        public string Template { get; set; }
        public string SendTo { get; set; }
        public Enums.NotificationStatus Status { get; set; }
        /// <summary>
        /// helps us get preferences
        /// </summary>
        public string NotificationPreferenceKey { get; set; }
        /// <summary>
        /// Name of the function to send notifications 
        /// </summary>
        public string SendMethod { get; set; }
        /// <summary>
        /// Name of the repo for the sending method to pick up 
        /// </summary>
        public string SendRepo { get; set; }
    }

    public class NotificationEventInfo
    {
        /// <summary>
        /// teht event that triggers the notification
        /// </summary>
        public Enums.NotificationEvent Event { get; set; }
        /// <summary>
        /// if it's only for an admin user
        /// </summary>
        public bool AdminOnly { get; set; }
    }

    public class NotificationPreferenceInfo : Repositories.BaseRepositoryItem
    {
        public string UserKey { get; set; }
        public bool Enabled { get; set; }
        public Enums.NotificationFrequency Frequency { get; set; }
        public Enums.NotificationType Type { get; set; }

        public Enums.NotificationEvent Event { get; set; }
        /// <summary>
        /// The default carries 07:00 on the minimum date of year 1; only its time-of-day part is
        /// set to something other than the minimum.
        /// </summary>
        public DateTime PreferedTime { get; set; } = new DateTime(1, 1, 1, 7, 0, 0);
        public DayOfWeek PreferedDayOfWeek { get; set; } = DayOfWeek.Monday;
        /// <summary>
        /// if there are recipients - this is where they go
        /// </summary>
        public List<object> Recipients { get; set; }
    }
     
    public class PasswordInfo
    {
        public string Password { get; set; }
        public string PasswordSalt { get; set; }
        public DateTime DateAdded { get; set; }
    }

    /// <summary>
    /// Password rules with their defaults. Counts and lengths are nullable, and a null value
    /// switches off that check in ValidatePasswordPolicy.
    /// </summary>
    public class PasswordPolicyInfo
    {
        public bool LimitedLifetime { get; set; } = false;
       
        public int? LifetimeDays { get; set; } = 90;

        public int? GracePeriodDays { get; set; } = 7;//Users can still use their current password saved after the expiration date and will be forced to change it upon login
        public Enums.PasswordReuseOption PasswordReuse { get; set; } = Enums.PasswordReuseOption.NoRestrictions;
        public int? MinimumChangesBeforeReuse { get; set; }
        public int? MinimumDaysBeforeReuse { get; set; }

        public int? MaxFailedLoginAttempts { get; set; } = 4;

        public int? MaxConcurrentSessions { get; set; } = 100;

        public bool RestrictPassword { get; set; } = true;
        public int? MinNumericCharacters { get; set; } = 0;
        public int? MinAlphaCharacters { get; set; } = 0;
        public int? MinLowerCaseCharacters { get; set; } = 0;
        public int? MinUpperCaseCharacters { get; set; } = 0;
        public int? MinSpecialCharacters { get; set; } = 0;
        /// <summary>
        /// Minimum total length of password
        /// </summary>
        public int? MinPasswordLength { get; set; } = 4;
        /// <summary>
        /// Maximum total length of password
        /// </summary>
        public int? MaxPasswordLength { get; set; } = 100;
        /// <summary>
        /// how should the password be mased - using [ ]s as a template
        /// A for alpha [Aa-Zz]
        /// X for any alphanum char
        /// S for a special char
        /// 0 for a number in range 0 - 9
        /// </summary>
        public string PasswordMask { get; set; } = string.Empty;    
        

        /// <summary>
        /// Returns one message per broken rule, so an empty list means the password passes. Every
        /// check runs, and a password can produce several messages at once.
        /// </summary>
        public IEnumerable<string> ValidatePasswordPolicy(string newPassword)
        {
            var ret = new List<string>(); 
            // When RestrictPassword is false no rule is checked and the list is always empty.
            if(RestrictPassword)
            {       
                if(MinPasswordLength.HasValue && newPassword.Length < MinPasswordLength.Value)
                ret.Add($"Password must contain at least {MinPasswordLength} characters");
                
                if(MaxPasswordLength.HasValue && newPassword.Length > MaxPasswordLength.Value)
                    ret.Add($"Password must contain at most {MaxPasswordLength} characters");

                var numericChars = "[0-9]";
                var alphaChars = "[a-zA-Z]";
                var alphaNumChars = "[0-9a-zA-Z]";
                var lowerChars = "[a-z]";
                var upperChars = "[A-Z]";
                // Hyphens, parentheses, equals signs, square brackets and braces are not in this
                // class, so they do not count as special characters.
                var specialChars = "[`~!@#$%^&*_+;:<>,./?|\\'\"]"; 

                // Each minimum counts the matches of a one-character class. With the default of 0
                // the count can never fall below it, so these checks only fail once a positive
                // minimum is configured.
                if (MinNumericCharacters.HasValue)
                    if(System.Text.RegularExpressions.Regex.Matches(newPassword, numericChars).Count < MinNumericCharacters.Value)
                    ret.Add($"Password must contain at least {MinNumericCharacters.Value} numeric characters");
                
                if(MinAlphaCharacters.HasValue)
                    if(System.Text.RegularExpressions.Regex.Matches(newPassword, alphaChars).Count < MinAlphaCharacters.Value)
                    ret.Add($"Password must contain at least {MinAlphaCharacters.Value} alpha characters");

                if(MinLowerCaseCharacters.HasValue)
                   if(System.Text.RegularExpressions.Regex.Matches(newPassword, lowerChars).Count < MinLowerCaseCharacters.Value)
                    ret.Add($"Password must contain at least {MinLowerCaseCharacters.Value} lower case characters");
                
                if(MinUpperCaseCharacters.HasValue)
                    if(System.Text.RegularExpressions.Regex.Matches(newPassword, upperChars).Count < MinUpperCaseCharacters.Value)
                    ret.Add($"Password must contain at least {MinUpperCaseCharacters.Value} upper case characters");

                if(MinSpecialCharacters.HasValue)
                    if(System.Text.RegularExpressions.Regex.Matches(newPassword, specialChars).Count < MinSpecialCharacters.Value)
                    ret.Add($"Password must contain at least {MinSpecialCharacters.Value} special characters");  
                
                if(!string.IsNullOrEmpty(PasswordMask))
                {
                    // Each mask letter becomes a character class and the result is anchored at
                    // both ends. "AA00" becomes "^[a-zA-Z][a-zA-Z][0-9][0-9]$", so "ab12" passes
                    // and "ab1" fails. Other mask characters stay in the pattern as regex text.
                    // "A" is replaced first and "0" before "X", because the later classes contain
                    // those characters.
                    var regEx = "^" + PasswordMask.Replace("A",alphaChars).Replace("0", numericChars).Replace("X", alphaNumChars).Replace("S", specialChars) +"$";
                    if(!System.Text.RegularExpressions.Regex.IsMatch(newPassword, regEx)) 
                    ret.Add($"Password does not matches mask: {PasswordMask}! (A = alpha char; 0 = num char; X = alphanum char; S = special char)");
                }                 
            }
            
            return ret;
        }
    }

    /// <summary>
    /// Maps repository names to assembly-qualified type names, matching keys regardless of case.
    /// </summary>
    public class RepositoryListing
    {
        /// <summary>
        /// the key - helps with [] accessors ot RepoTypes directly
        /// </summary>
        public Dictionary<string, string> RepoTypes = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        public void Add(string key, Type repoType)
        {
            // Dictionary.Add throws on a duplicate key, and "Repo" and "repo" count as duplicates
            // under the ignore-case comparer.
            RepoTypes.Add(key, repoType.AssemblyQualifiedName);
        }

        /// <summary>
        /// Returns null for an unknown name rather than throwing like the indexer would.
        /// </summary>
        public string Get(string key)
        {
            if (!RepoTypes.ContainsKey(key)) return null;
            return RepoTypes[key];
        }

        public bool Has(string repoName)
        {
            return RepoTypes.ContainsKey(repoName);
        }
    }
     
    public class RoleInfo
    {
        public int Id { get; set; }
        public string Name { get; set; } = "Portal User";
        public bool UserManagementEnabled { get; set; } = false;
        public bool IsAdmin { get; set; } = false;

        public List<RolePermissionInfo> Permissions { get; set; } = new List<RolePermissionInfo>();
        public bool IsRegistrationRole { get; set; } = false;

        public override string ToString()
        {
            return "RoleInfo: " + this.Name;
        }
    }

    public class RolePermissionInfo : Repositories.BaseRepositoryItem
    {
        /// <summary>
        /// the name of the entry/record, object(action - category) or file(path - dirname)
        /// </summary>
        public string Name { get; set; }
        /// <summary>
        /// links this to a repo-entryKey or repo-user-role, or a file name 
        /// </summary>
        public string AttachedToKey { get; set; }
        /// <summary>
        /// File access control if this is an object or a file - in file folder name, in object its the object category
        /// </summary>
        public string Category { get; set; }
        /// <summary>
        /// Props
        /// </summary>
        public bool CanRead { get; set; }
        public bool CanWrite { get; set; }
        public bool CanCreate { get; set; }
        /// <summary>
        /// any other key/value pairs that need to add context to provide a finer grained control
        /// </summary>
        public string AttachedJsonObject { get; set; }
        public bool IsRetired { get; set; }
    }

    public class SessionInfo
    {
        public string SessionId { get; set; }
        public string UserName { get; set; }
        public UserInfo User { get; set; }
        /// <summary>
        /// when the admin is impiersonating
        /// </summary>
        public UserInfo AdminUser { get; set; }
        public DateTime SessionStart { get; set; }
        public DateTime LastActionStamp { get; set; }
        public string UserLocalTime { get; set; }
    }

    public class UserInfo : Repositories.BaseRepositoryItem
    {
        /// <summary>
        /// Alias over Stamp from the base repository item; reading or writing either changes the
        /// same value.
        /// </summary>
        public DateTime LastUpdateStamp { get { return Stamp; } set { Stamp = value; } }
        public string UserName { get; set; }
        public string UserClientKey { get; set; }   
        public string FacilityKey { get; set; }//facility associated with this user
        public bool IsExpired { get; set; }
        public DateTime LastLoginDate { get; set; }
        public Enums.UserType UserType { get; set; } //UserType/UserAccessLevel
        public Enums.UserStatus Status { get; set; }
        public bool AllowLogin { get; set; } //Changes functionality based on AccessLevel
        public int FailedLoginAttempts {get; set;} //Tracking
        public bool MustChangePassword { get; set; } //Forced a change by admin
        /// <summary>
        /// This is the organization that the user is requesting to be associated with - only set in the register method
        /// </summary>
        public string RequestedOrganizationKey { get; set; }
        public Repositories.FacilityInfo RequestedOrganization { get; set; }
        public string DefaultRoleKey { get; set; }
        public string DefaultRoleName
        {
            get { return DefaultRole?.Name; }
        }
        public RoleInfo DefaultRole { get; set; } = new RoleInfo();
        /// <summary>
        /// This hold the role keys that are going to be assciated with this person
        /// </summary>
        public List<string> Roles { get; set; } = new List<string>();
        public PasswordPolicyInfo PasswordPolicy { get; set; } = new PasswordPolicyInfo();

        public List<string> AssociatedContacts { get; set; } = new List<string>();
        /// <summary>
        /// list of user keys if there are any
        /// </summary>
        public List<string> AssociatedUsers { get; set; } = new List<string>();
        private List<string> _associatedFacilities = new List<string>();
        /// <summary>
        /// The getter adds FacilityKey to the stored list the first time it is read while the key
        /// is set and not yet present. Reading the property can therefore change the list, and the
        /// list always includes the user's own facility.
        /// </summary>
        public List<string> AssociatedFacilities
        {
            get {
                if (!string.IsNullOrEmpty(FacilityKey)) 
                    if (!_associatedFacilities.Contains(FacilityKey)) _associatedFacilities.Add(FacilityKey); 
                return _associatedFacilities;
            }
            set => _associatedFacilities = value;
        }
         
        public bool IsAdmin { get; set; }
        public string Title { get; set; }
        /// <summary>
        /// Uses the "UserLocalTime" entry of AdditionalInformation as an offset string. Without it,
        /// the server's DateTime.Today is returned.
        /// </summary>
        public DateTime UserTodayLocalTime
        {
            get
            {
                if (AdditionalInformation != null && AdditionalInformation.ContainsKey("UserLocalTime"))
                {
                    var userTZ = AdditionalInformation["UserLocalTime"];
                    // DateTime.Today is local-kind, so ReduceUserTimeZone first converts it to UTC
                    // from the server's zone and then subtracts the user's offset.
                    var ret = DateTime.Today.ReduceUserTimeZone(userTZ);

                    return ret;
                }
                return DateTime.Today;
            }
        }

        public Dictionary<string, string> AdditionalInformation { get; set; } = new Dictionary<string, string>();
         public UserProfileInfo Profile { get; set; } = new UserProfileInfo();
        /// <summary>
        /// MemberwiseClone is shallow: lists, dictionaries, the profile and the policy stay shared
        /// with the original, so changing them through the clone changes both.
        /// </summary>
        public UserInfo Clone()
        {
            return (UserInfo)MemberwiseClone();
        }
        public override string ToString()
        {
            return "UserInfo: - " + UserName;
        }
        public string TempPassword { get; set; }
    }
    public class UserProfileInfo
    {
        public string FullName
        {
            get
            {
                return FirstName + " " + LastName;
            }
        }

        /// <summary>
        /// FullName always has at least the space between the two names, so it is used unless both
        /// names are null or empty. In that case FullName is " ", which counts as whitespace, and
        /// EmailAddress is returned instead.
        /// </summary>
        public string AddressingName
        {
            get
            {
                var ret = string.IsNullOrEmpty(FullName) ? FirstName + " " + LastName : FullName;
                if (string.IsNullOrEmpty(LastName) && string.IsNullOrEmpty(FirstName) && string.IsNullOrWhiteSpace(FullName))
                    ret = EmailAddress;
                return ret;
            }
        }
        public string FirstName { get; set; }
        public string MiddleName { get; set; }
        public string LastName { get; set; }

        public string UserTitle { get; set; }

        public string EmailAddress { get; set; }

        public string Address { get; set; }

        public string Address2 { get; set; }

        public string City { get; set; }

        public string State { get; set; }

        public string ZipCode { get; set; }

        public string PhoneMain { get; set; }

        public string PhoneOther { get; set; }

        public string PhoneFax { get; set; }


        public Dictionary<string, string> AdditionalInformation { get; set; } = new Dictionary<string, string>();

        /// <summary>
        /// A helper object - it is used to get user notification preferences - it used to have nessusinfo and other stuff that are now on the root userinfo object
        /// </summary>
        public NotificationSettings NotificationSettings { get; set; }    
        /// <summary>
        /// these are used in the profile screens - they contain the possible notification frquencies and the current users preferred frequency
        /// </summary>
        public List<KeyValuePair<string, object>> NotificationFrequencies { get; set; }
        public List<KeyValuePair<string, object>> NotificationTypes { get; set; }
        public List<KeyValuePair<string, object>> NotificationEvents { get; set; }
        /// <summary>
        /// this is the method on the ui the will dispaly the recipient inptut - the value is set with the first object in read only fashion
        /// </summary>
        public List<object> Recipients { get; set; }
        public string Twitter { get; set; }
        public string LinkedIn { get; set; }
        public bool ContactedViaSocMedia { get; set; }
        public bool HasNotificationsReady { get; set; }
        public bool IsReadyForNotification { get; set; }
    }

    public class NotificationPreferences
    {
        public bool Enabled { get; set; }
        public Enums.NotificationFrequency Frequency { get; set; }
        public Enums.NotificationType Type { get; set; }
        public Enums.NotificationEvent Event { get; set; }
        /// <summary>
        /// Same year-1, 07:00 default as NotificationPreferenceInfo, so the two preference shapes
        /// line up.
        /// </summary>
        public DateTime PreferedTime { get; set; } = new DateTime(1, 1, 1, 7, 0, 0);
        public DayOfWeek PreferedDayOfWeek { get; set; } = DayOfWeek.Monday; 
    }
    public class NotificationSettings
    {
        public List<NotificationPreferences> Notifications { get; set; }
    } 
}
namespace CORE.Support
{
    /// <summary>
    /// simple logger that writes to a file
    /// </summary>
    public class CommandLog:ILogger
    {
        /// <summary>
        /// While true, SaveLog does nothing. ReadInFile sets it so that restoring the old values
        /// through the saving setters does not rewrite the file half-restored.
        /// </summary>
        private bool _skip;
        private string _status;
        private string _progress;

        private string FileName { get; set; }
        private string FilePath { get; set; }
        /// <summary>
        /// the logging director
        /// </summary>
        private string LogDirectory {
            // Path.Combine with a single part returns it unchanged, so logs go directly in the
            // assembly folder.
            get => Path.Combine(AppPath());
        }
        /// <summary>
        /// the name of the import job
        /// </summary>
        public string CommandName { get; set; }
        public DateTime DateStarted { get; set; } = DateTime.Now;
        public DateTime DateFinished { get; set; } = DateTime.MaxValue;
        private Dictionary<string, string> _args = new Dictionary<string, string>();
        /// <summary>
        /// Replacing the dictionary rewrites the log file; adding entries to the existing
        /// dictionary does not trigger a save.
        /// </summary>
        public Dictionary<string, string> Arguments
        {
            get => _args;
            set
            {
                _args = value;
                SaveLog();
            }
        } 
        /// <summary>
        /// Every assignment rewrites the whole JSON header of the log file through SaveLog.
        /// </summary>
        public string Progress
        {
            get => _progress;
            set
            { 
                _progress = value;
                SaveLog();
            }
        }


        public string Status
        {
            get => _status;
            set
            {
                _status = value;
                SaveLog();
            }
        }
        /// <summary>
        /// Another one
        /// </summary>
        private ILogger OtherLogger { get; set; }

        public void SetOtherLogger(ILogger logger)
        {
            OtherLogger = logger;
        }
        private CommandLog() { }
        /// <summary>
        /// Builds the only kind of instance the private constructor allows. It names the file
        /// "_&lt;command&gt;.Pending", restores state from an earlier unfinished run if that file
        /// exists, and appends a start banner.
        /// </summary>
        public static CommandLog Start(string commandName)
        {
            var log = new CommandLog();

            log.CommandName = commandName;
            log.FileName = "_"+commandName+".Pending";
            if (!Directory.Exists(log.LogDirectory))
                Directory.CreateDirectory(log.LogDirectory);
            log.FilePath = System.IO.Path.Combine(log.LogDirectory, log.FileName);
            // Must run after FilePath is set, because SaveLog returns early while the path is
            // empty.
            log.ReadInFile();

            log.WriteToLog("=======================================================");
            log.WriteToLog("*"+System.DateTime.Now.ToString()+"*");
            log.WriteToLog("=======================================================");

            return log;
        }

        private void ReadInFile()
        {
            var json = string.Empty;
            if (File.Exists(FilePath))
            {
                //It already exists -- get the values
                using (StreamReader reader = new StreamReader(FilePath))
                {
                    string line;
                    while ((line = reader.ReadLine()) != null)
                    { //I keep some feedback in the log prepended with /***
                        // Stops at the marker, so appended log text is never fed to the
                        // deserializer.
                        if (line.StartsWith("/***"))
                        {
                            break;
                        }
                        json += "\n" + line;
                    }
                }
                _skip = true;
                // The accumulated text starts with a newline, not "{", so Deserialize takes its
                // direct JsonConvert branch.
                var oldLog = FileStorage.Deserialize<CommandLog>(json);
                Progress = oldLog.Progress;
                DateStarted = oldLog.DateStarted;
                Status = oldLog.Status;
                Arguments = oldLog.Arguments;
            }
            // Cleared on both paths, so the SaveLog that follows writes the header for both new
            // and resumed logs.
            _skip = false;
            
            SaveLog();
        }  

        private string AppPath()
        {
            return FileStorage.CurrentAppPath;
        }

        private void SaveLog()
        {
            // Saving is skipped while restoring, and before Start has set a path, because there is
            // no file to write yet.
            if (_skip) return;
            if (string.IsNullOrEmpty(FilePath)) return;

            var stuffToKeetp = new List<string>();
            bool keepStatus = false;
            if (File.Exists(FilePath))
            {
                //It already exists -- get the values
                using (StreamReader reader = new StreamReader(FilePath))
                {
                    string line;
                    while ((line = reader.ReadLine()) != null)
                    { //I keep some feedback in the log prepended with /***, so pull that here on save, so it doesn't duplicate all the stuff that has been written 
                        // Lines up to and including the first marker belong to the old JSON header
                        // and are dropped. Only what follows the marker is carried over, so it is
                        // not duplicated.
                        if (keepStatus) stuffToKeetp.Add(line);
                        else if (line.StartsWith("/***")) keepStatus = true;
                    }
                }
            }
             
            // DumpToFile overwrites the file, and it retries for up to about five seconds if the
            // file is locked.
            FileStorage.DumpToFile(FilePath, this);

            // The leading newline leaves a blank line before the marker, and the marker still
            // starts its own line, which both ReadInFile and SaveLog look for.
            WriteToLog("\n/***");
            WriteToLog(stuffToKeetp);
        } 

        public void Finish()
        {
            DateFinished = DateTime.Now; 
            WriteToLog("+++++++++++++++++++++++++++++++++++++++++++++++++++++++");
            WriteToLog($"*FINISHED: {DateFinished}");
            WriteToLog("+++++++++++++++++++++++++++++++++++++++++++++++++++++++");

            // Uses AppPath rather than LogDirectory, which gives the same folder since
            // LogDirectory adds nothing to it.
            var compFile = Path.Combine(AppPath(), CommandName + ".Complete");

            if (File.Exists(compFile)) System.IO.File.Delete(compFile);
             WriteToLog("*/");
            // An older completed file was deleted just above, because File.Move does not overwrite
            // an existing target.
            System.IO.File.Move(FilePath, compFile);
        }
         

        /// <summary>
        /// Writes only the outer exception's message and stack trace; inner exceptions are not
        /// walked here.
        /// </summary>
        public void LogError(Exception exp)
        {
            var message = new List<string>();
            message.Add("**********************************************************************************************");
            message.Add("ERROR " + DateTime.Now.ToString() + "\t ");
            message.Add("**********************************************************************************************");
            message.Add(exp.Message);
            message.Add("STACK: " + exp.StackTrace);
            message.Add("**********************************************************************************************");
            WriteToLog(message);
            //Try and add it to any other log just for completeness
            try
            {
                // The secondary logger is optional, and any failure inside it is swallowed so that
                // it can never stop the file log.
                if (OtherLogger != null) OtherLogger.LogError(exp);
            }
            catch { }
        }

        public void LogError(string message)
        {
            var messageA = new List<string>();
            messageA.Add("**********************************************************************************************");
            messageA.Add("ERR:  " + System.DateTime.Now.ToString() + "\t ");
            messageA.Add("**********************************************************************************************");
            messageA.Add(message);
            messageA.Add("**********************************************************************************************");
            WriteToLog(messageA);
            //Try and add it to any other log just for completeness
            try
            {
                if (OtherLogger != null) OtherLogger.LogError(message);
            }
            catch { }
        }


        public void LogEvent(string message)
        {
            WriteToLog("EVT:   " + System.DateTime.Now.ToString() + " \t " + message);
            //Try and add it to any other log just for completeness
            try
            {
                if (OtherLogger != null) OtherLogger.LogEvent(message);
            }
            catch { }
        }

        public void LogMessage(string message)
        {
            WriteToLog("MES:   " + System.DateTime.Now.ToString() + " \t " + message);
            //Try and add it to any other log just for completeness
            try
            {
                if (OtherLogger != null) OtherLogger.LogMessage(message);
            }
            catch { }
        }

        /// <summary>
        /// Appends rather than saving, so log lines land after the marker written by SaveLog and
        /// survive the next header rewrite.
        /// </summary>
        private void WriteToLog(string message)
        {
            File.AppendAllLines(FilePath, new List<string>() { message });
        }

        private void WriteToLog(List<string> messages)
        {
            File.AppendAllLines(FilePath, messages);
        }
    }
}
