/*
 * Adds identity filter and member key helpers to the app context, plus extension methods that run
 * a delegate while holding a lock on a storage context.
 */
using System;
using Core.Messaging;
using C5;
using Core.Protocol;
using Core.QuadeliaModel;
using System.Collections.Concurrent;
using Xamarin;


namespace Core.AppModel
{
    public partial class AppStorageContext : YeouijuStorageContext
    {
        public partial class AppContext : IDisposable
        {
            /// <summary>
            /// Key and value selectors for FeedMember collections: the member's Id and the member
            /// itself.
            /// </summary>
            private static long GetId(FeedMember x) => x.Id;
            private static FeedMember GetValue(FeedMember x) => x;

            /// <summary>
            /// True when the principal parses and its identity is appropriate for the contact list;
            /// any parse failure yields false. AppropriateForContactList below has the same body.
            /// </summary>
            private static bool AppropriateForContactListValid<T>(T x) where T : Identity, new()
            {
                try
                {
                    return IdentityApp.Parse(x.Principal).Identity.IsAppropriateForContactList;
                }
                catch (Exception)
                {
                    return false;
                }
            }

            private static bool AppropriateForContactList<T>(T x) where T : Identity, new()
            {
                try
                {
                    return IdentityApp.Parse(x.Principal).Identity.IsAppropriateForContactList;
                }
                catch (Exception)
                {
                    return false;
                }
            }

        }
        

    }

    public static class StorageContextExtensions
    {
        /// <summary>
        /// Runs the accessor while holding the context's monitor and returns its result,
        /// serializing it with other Locked calls and any code locking the same context object.
        /// </summary>
        public static TReturn Locked<TReturn, TContext>(this TContext context, Func<TContext, TReturn> accessor)
           where TContext : Model.BaseStorageContext
        {
            lock (context)
            {
                return accessor(context);
            }
        }

        /// <summary>
        /// Same as above for accessors that return nothing.
        /// </summary>
        public static void Locked<TContext>(this TContext context, Action<TContext> accessor)
            where TContext : Model.BaseStorageContext
        {
            lock (context)
            {
                accessor(context);
            }
        }
    }
}
