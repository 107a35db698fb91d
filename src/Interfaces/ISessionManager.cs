/*
 * Declares a session store. It can add, find, update and remove sessions by id, list all sessions
 * or only active ones, and resolve the user or admin user for a session id.
 */
using CORE.Repositories;
using System.Collections.Generic;

namespace CORE.Interfaces
{
    public interface ISessionManager
    {
        /// <summary>
        /// AdminUser, CurrentUser and CurrentSession take no argument, while the lookup methods
        /// below take an explicit sessionId.
        /// </summary>
        UserInfo AdminUser { get; }

        UserInfo CurrentUser { get; }

        SessionInfo CurrentSession { get; }

        void Add(SessionInfo item);

        SessionInfo Find(string sessionId);

        IEnumerable<SessionInfo> GetAll();

        /// <summary>
        /// Retrieves the admin user info of the current active session.
        /// </summary>
        /// <param name="sessionId"></param>
        /// <returns></returns>
        UserInfo GetSessionAdminUser(string sessionId);

        /// <summary>
        /// Retrieves the active session of the user, should they have one.
        /// </summary>
        /// <param name="sessionId"></param>
        /// <returns></returns>
        UserInfo GetSessionUser(string sessionId);

        List<SessionInfo> GetActiveSessions();

        void Remove(string sessionId);

        void Update(SessionInfo item);
    }
}
