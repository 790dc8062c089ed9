// Stand-in for Xamarin.Auth's Account: the tokens a service handed out to a signed-in user,
// by name.
using System.Collections.Generic;

namespace Xamarin.Auth
{
    public class Account
    {
        public Account()
        {
            Properties = new Dictionary<string, string>();
        }

        public Dictionary<string, string> Properties { get; private set; }
    }
}
