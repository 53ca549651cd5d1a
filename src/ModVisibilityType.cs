/*
 * Visibility choices for a mod, stored in local mod metadata.
 */
namespace ModFrameworkNs {
    public enum ModVisibilityType {
        Public,
        FriendsOnly,
        Private,
        Unlisted
    }
}
