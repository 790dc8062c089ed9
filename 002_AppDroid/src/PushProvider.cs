/*
 * Names three push notification providers as enum values.
 */
namespace App.Droid
{
    public enum PushProvider
    {
        Google,
        Baidu,
        Amazon
    }
}
