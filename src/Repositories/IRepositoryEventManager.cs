/*
 * Names before and after points for record updates, adds and deletes, plus an interface exposing
 * SubScribe and a record event.
 */
using System;

namespace CORE.Repositories
{
    public enum RepositoryEvents
    {
        BeforeUpdate,
        AfterUpdate,
        BeforeAddNew,
        AfterAddNew,
        BeforeDelete,
        AfterDelete,
    }

    public interface IRepositoryEventManager
    {
        void SubScribe();
        event EventHandler RepositoryRecordEvent;
    }
}
