// Stand-in for the Windows Runtime user API (Microsoft Store billing side), which cannot be had
// here. It knows only the users a test adds to User.Users: by default there is none.
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Windows.System
{
    public enum UserType
    {
        LocalUser,
        RemoteUser,
        LocalGuest,
        RemoteGuest
    }

    public enum UserAuthenticationStatus
    {
        Unauthenticated,
        LocallyAuthenticated,
        RemotelyAuthenticated
    }

    public static class KnownUserProperties
    {
        public static string AccountName => "AccountName";
        public static string DisplayName => "DisplayName";
        public static string FirstName => "FirstName";
        public static string LastName => "LastName";
    }

    public sealed class User
    {
        public static readonly List<User> Users = new List<User>();

        public UserType Type { get; set; }

        public UserAuthenticationStatus AuthenticationStatus { get; set; }

        public Dictionary<string, object> Properties { get; } = new Dictionary<string, object>();

        public static Task<IReadOnlyList<User>> FindAllAsync()
        {
            return Task.FromResult<IReadOnlyList<User>>(Users.ToArray());
        }

        public Task<object> GetPropertyAsync(string name)
        {
            Properties.TryGetValue(name, out var value);
            return Task.FromResult(value);
        }
    }
}
