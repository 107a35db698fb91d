/*
 * Defines the enums shared across the library for user and portal status, login results,
 * notifications, filter operators, sorting, storage types, charts and dashboard items.
 */
namespace CORE.Enums
{
    public enum AccessLevel
    {
        AdminOnly,
        AdminAndUser
    }

    /// <summary>
    /// Numbering starts at 1, so default(UserStatus), which is 0, is not a named member.
    /// </summary>
    public enum UserStatus : byte
    {
        Draft =  1,
        Active = 2,
        Retired = 3,
        Locked = 4,
        Expired = 5,
        WaitingApproval = 6,
        Rejected = 7,
        Spam = 8
    }
    /// <summary>
    /// As with UserStatus, 0 is not a named member, so an unset UserType holds no valid type.
    /// </summary>
    public enum UserType : byte
    {
        Internal = 1,
        External = 2
    }

    /// <summary>
    /// None is 0 and so is the value of an unset operator. The other members have explicit numbers,
    /// so reordering them does not change their values.
    /// </summary>
    public enum FilterOperators : byte
    {
        None = 0,
        /// <summary>
        /// Name="Contains"
        /// </summary>
        Contains = 1,
        /// <summary>
        /// Name="Equals"
        /// </summary>
        Equals = 2,
        /// <summary>
        ///  Name = "Not Equal"
        /// </summary>
        NotEqual = 3,
        /// <summary>
        /// Name="Is Null"
        /// </summary>
        IsNull = 4,
        /// <summary>
        /// Name="Is Not Null"
        /// </summary>
        IsNotNull = 5,
        /// <summary>
        /// Name="Does not contain"
        /// </summary>
        DoesNotContain = 6,
        /// <summary>
        /// Name="Between"
        /// </summary>
        Between = 7,
        /// <summary>
        /// Name="Start With"
        /// </summary>
        StartWith = 8,
        /// <summary>
        /// Name="End With"
        /// </summary>
        EndWith = 9,
        /// <summary>
        /// Name=">"
        /// </summary>
        Greater = 10,
        /// <summary>
        /// Name=">="
        /// </summary>
        GreaterEquals = 11,
        /// <summary>
        /// Name="<"
        /// </summary>
        Less = 12,
        /// <summary>
        /// Name="<="
        /// </summary>
        LessEquals = 13,
        /// <summary>
        /// Used in linq extensions for lists and not part of the normal operators
        /// Name="Includes"
        /// </summary>
        Includes = 14,
        /// <summary>
        /// Used in linq extensions for lists and not part of the normal operators
        /// Name="IncludesString"
        /// </summary>
        IncludesString = 15
    }

    /// <summary>
    /// Members are numbered implicitly from 0, so PassControl is the default. Inserting a member
    /// before another changes the numeric value of every later one.
    /// </summary>
    public enum LoginResult
    {
        PassControl,
        Success,
        InvalidPassword,        
        UserExpired,        
        NeedToChangePassword,        
        UserNotFound,        
        UserIsNotActive,        
        AccountLocked,        
        VerificationFailed,        
        Required2fa
    }

    public enum NotificationEvent
    {
        NewReportAvailable,
        SampleReceivedByLab,
        DailySummary
    }

    public enum NotificationFrequency
    {
        Immediately,
        OnceADay,
        OnceAWeek
    }

    public enum NotificationStatus
    {
        Pending,
        Sent
    }

    public enum NotificationType
    {
        Email,
        SMS
    }
    /// <summary>
    /// Implicit numbering makes NoRestrictions, with value 0, the default option.
    /// </summary>
    public enum PasswordReuseOption : byte
    {
        /// <summary>
        /// The user can reuse the same password on a cycle
        /// </summary>
        NoRestrictions,
        /// <summary>
        /// User must select unique passwords until that minimum number of changes has occured.
        /// </summary>
        MinimumNumberOfChanges,
        /// <summary>
        /// User can re-use the same password after they have been a different password for x amount of days 
        /// </summary>
        MinimumNumberOfDays
        
    }

    /// <summary>
    /// Active is 0 here while UserStatus.Active is 2, so values must not be cast between the two
    /// enums.
    /// </summary>
    public enum PortalStatus
    {
        Active,
        Retired,
        Locked,
        Draft
    }

    public enum RepositoryTypes
    {
        DB,
        HotMemory,
        InMemory,
        Custom
    }

    public enum SortOrder
    {
        Asc,
        Desc
    }

    public enum DatabaseType
    {
        LiteDb,
        Mongo,
        Cosmo,
        Sql

    }

    public enum ChartType
    {
        USmap,
        MapOnly, 
        LinerGraph, 
        Pie


    }

    public enum FacilityType
    {
        Collection,
        Submitter,
        PublicHealthOfficial
    }

    public enum DashboardItemType
    {
        Announcement,
        Tile,
        TileGroup,
        Chart
    }

    public enum TileProgressType
    {
        Ratio,
        InvertedRatio,
        Progressive
    }

}
