/*
 * Copies a token's user and custom data into static properties, so all instances share whatever
 * the latest constructor call set; a null token clears both.
 */
namespace ALLALIO.RCLComponent.Data.Models
{
    public class AccessTokenInfo
    {
        public AccessTokenInfo(AccessTokenData tokenData)
        {
            User = tokenData?.User;
            CustomData = tokenData?.CustomData;
        }

        public static CBUser User
        {
            get;set;
        }
        public static CustomUserData CustomData
        {
            get;set;
        }
    }

    public class AccessTokenData
    {
        public CBUser User { get; set; }
        public CustomUserData CustomData { get; set; }
    }
}
