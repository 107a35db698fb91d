/*
 * Declares the user-management contract: setup from a service provider and startup, adding users
 * with a password, looking users up by key, name, email, client key or facility, listing, updating
 * and removing them, changing and checking passwords, several login paths returning a
 * LoginResponse, setting profiles and reading role permissions.
 */
namespace CORE.Interfaces
{
    using CORE.RequestAndResponses;
    using System;
    using System.Collections.Generic;

    public interface IUserManager
    {
        void Setup(IServiceProvider services);
        void Startup();
        void Add(UserInfo user, string password);
        UserInfo GetUser(string key);
        UserInfo GetByUserName(string userName);
        UserInfo GetByUserEmail(string userEmail);
        UserInfo GetUserByClientKey(string key);
        List<UserInfo> GetUsersByFacility(string facilityKey);
        IEnumerable<UserInfo> GetAll();
        void Remove(string key);
        void Update(UserInfo item);
        /// <summary>
        /// Two overloads: this one takes only the new password and returns nothing, while the next
        /// also takes the old password and returns a bool.
        /// </summary>
        void ChangePassword(UserInfo user, string password);
        bool ChangePassword(UserInfo user, string oldPassword, string newPassword);
        LoginResponse Login(string userName, string password);
        void SetUserProfile(UserInfo user, UserProfileInfo profile);
        List<RolePermissionInfo> GetPermissions(UserInfo user);
        LoginResponse AutoLogin(UserInfo user);
        LoginResponse LoginByClientKey(string key);
        MessageResponse IsValidPassword(string pw);
    }
}
