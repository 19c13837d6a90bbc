/*
 * Site pages that Links maps to addresses through GetUrl, one case each.
 */
namespace SharedDesktop.Website
{
    public enum SS_URL
    {
        HOME,
        HELP,
        ACCOUNT,
        UPGRADE,
        FORGOT_PASSWORD,
        SIGNUP,
        TERMS,
        PRIVACY,
        POST_SIGNUP,
        ADD_DEVICE,
        CONTACT_SUPPORT
    }
}
