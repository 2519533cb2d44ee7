/*
 * Mail-sending contract with internal accessibility, since no modifier is given. Both sends report
 * success as a bool.
 */
using ALLALIO.RCLComponent.Data.Models;
using ALLALIO.RCLComponent.Data.ViewModel;

namespace ALLALIO.RCLComponent.Interfaces;

interface IEmailService
{
    Task<bool> SendDeltionRequestMailAsync(AccountDeletionVM account);
    
    Task<bool> SendSupportMailAsync(ContactSupport account, string Email);
 
}
