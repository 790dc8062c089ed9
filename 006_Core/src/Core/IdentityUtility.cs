/*
 * Helpers for identities: selecting owned identities of one type, merging two display settings
 * into one, and testing whether an identity's display setting makes it visible as a contact.
 */
using System;
using System.Collections.Generic;
using Core.AppModel;

namespace Core
{
    public static class IdentityUtility {

        public static List<IdentityApp> OwnedIdentitiesOfType(RawIdentity.IdentityType type) {
            var rv = new List<IdentityApp>();
            // The lambda only reads the owned-identity list under the storage lock; parsing and
            // filtering run after Locked returns.
            var mids = Core.App.Shared.Storage.Locked(sc => sc.Messaging.OwnedIdentities);
            foreach(var m in mids) {
                // An entry that fails to parse is logged and skipped, so one bad entry does not
                // abort the result.
                try {
                    var ia = IdentityApp.Parse(m);
                    if(ia.Identity.Type == type) {
                        rv.Add(ia);
                    }
                }catch(Exception ex) {
                    Logger.WriteLine("Error parsing owned identity {0}: {1}", m, ex);
                }
            }
            return rv;
        }

        /// <summary>
        /// Precedence: NotSet yields to the other value, then explicit incoming wins, then explicit
        /// old, then ImplicitShow from either side, else incoming. Example: old ExplicitHide,
        /// incoming ImplicitShow gives ExplicitHide.
        /// </summary>
        public static DisplayIdentityType NewDisplayIdentityType(DisplayIdentityType old, DisplayIdentityType incoming) {
            if(old == DisplayIdentityType.NotSet && incoming == DisplayIdentityType.NotSet) {
                return DisplayIdentityType.NotSet;
            }else if(old == DisplayIdentityType.NotSet && incoming != DisplayIdentityType.NotSet) {
                return incoming;
            }else if(incoming == DisplayIdentityType.NotSet && old != DisplayIdentityType.NotSet) {
                return old;
            }else if(incoming == DisplayIdentityType.ExplicitHide || incoming == DisplayIdentityType.ExplicitShow) {
                return incoming;
            }else if(old == DisplayIdentityType.ExplicitHide || old == DisplayIdentityType.ExplicitShow) {
                return old;
            }else if(old == DisplayIdentityType.ImplicitShow || incoming == DisplayIdentityType.ImplicitShow){
                return DisplayIdentityType.ImplicitShow;
            } else {
                return incoming;
            }
        }

        /// <summary>
        /// Only the two show values count as visible; any other value returns false.
        /// </summary>
        public static bool IsContactVisible(Identity identity) {
            var display = identity.Display;
            return display == DisplayIdentityType.ExplicitShow || display == DisplayIdentityType.ImplicitShow;
        }
    }
}
