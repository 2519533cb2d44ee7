/*
 * Two subscription scopes, Mine and All, with values 0 and 1.
 */
namespace ALLALIO.RCLComponent.Data;

public enum SubscriptionType
{
    
    Mine,
    All, 
}
