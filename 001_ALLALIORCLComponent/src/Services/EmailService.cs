/*
 * Sends support emails over SMTP using the sender, server, port and credentials held in the static
 * EmailSettings. Each method builds a MimeMessage with an HTML body, then opens a new SmtpClient,
 * starts TLS, authenticates, sends and disconnects in that order. Any exception along the way is
 * caught and reported only as a false result.
 */
using ALLALIO.RCLComponent.Data;
using ALLALIO.RCLComponent.Data.ViewModel;
using ALLALIO.RCLComponent.Interfaces;

using System.Net;

using MailKit.Net.Smtp;
using MailKit.Security;

using MimeKit;

namespace ALLALIO.RCLComponent.Services;

public class EmailService : IEmailService
{
	public EmailService()
	{
		
	}

	/// <summary>
	/// Addresses the deletion request to a fixed support mailbox and returns true once sending and
	/// disconnecting complete.
	/// </summary>
	public async Task<bool> SendDeltionRequestMailAsync(AccountDeletionVM account)
	{
		try
		{
			using (var emailMessage = new MimeMessage())
			{
				MailboxAddress emailFrom = new MailboxAddress(EmailSettings.SenderName, EmailSettings.SenderEmail);
				emailMessage.From.Add(emailFrom);

				MailboxAddress emailTo = new MailboxAddress("Support", "support@company.example");
				emailMessage.To.Add(emailTo);

				emailMessage.Subject = "Account Deletion Request";
				var builder = new BodyBuilder();
				// HtmlEncode turns characters such as < and & in the name, username and reason
				// into entities, so user text cannot add markup to the body.
				builder.HtmlBody = $"<div>" +
						$"<p><h4> Full Name : <strong> {WebUtility.HtmlEncode(account.FullName)} </h4></p>" +
						$"<p><h4> Email or Phone Number : <strong>{WebUtility.HtmlEncode(account.Username)}</h4></p>" +
						$"<p></h4>Reason : <strong> {WebUtility.HtmlEncode(account.Reason)}</h4></p> " +
						$"</div>";
				emailMessage.Body = builder.ToMessageBody();


				using (var mailClient = new SmtpClient())
				{
					// Convert.ToInt32 turns the configured port into an int; a value it cannot
					// convert throws here and the method returns false.
					await mailClient.ConnectAsync(EmailSettings.Server, Convert.ToInt32(EmailSettings.Port), SecureSocketOptions.StartTls);
					await mailClient.AuthenticateAsync(EmailSettings.UserName, EmailSettings.Password);
					await mailClient.SendAsync(emailMessage);
					await mailClient.DisconnectAsync(true);
				}
			}
			return true;
		}
		catch (Exception ex)
		{
			return false;
		}
	}

	/// <summary>
	/// Follows the same flow as the deletion mail, but the recipient comes from the Email argument
	/// and the body carries the contact's message.
	/// </summary>
	public async Task<bool> SendSupportMailAsync(ContactSupport account, string Email)
	{
		try
		{
			using (var emailMessage = new MimeMessage())
			{
				MailboxAddress emailFrom = new MailboxAddress(EmailSettings.SenderName, EmailSettings.SenderEmail);
				emailMessage.From.Add(emailFrom);

				MailboxAddress emailTo = new MailboxAddress("Support", Email);
				emailMessage.To.Add(emailTo);

				emailMessage.Subject = "Support Request";
				var builder = new BodyBuilder();
				builder.HtmlBody = $"<div>" +
					$"<p><h4> Full Name : <strong> {WebUtility.HtmlEncode(account.FullName)} </h4></p>" +
					$"<p><h4> Email or Phone Number : <strong>{WebUtility.HtmlEncode(account.EmailorPhone)}</h4></p>" +
					$"<p></h4>Reason : <strong> {WebUtility.HtmlEncode(account.Message)}</h4></p> " +
					$"</div>";
				emailMessage.Body = builder.ToMessageBody();


				using (var mailClient = new SmtpClient())
				{
					await mailClient.ConnectAsync(EmailSettings.Server, Convert.ToInt32(EmailSettings.Port), SecureSocketOptions.StartTls);
					await mailClient.AuthenticateAsync(EmailSettings.UserName, EmailSettings.Password);
					await mailClient.SendAsync(emailMessage);
					await mailClient.DisconnectAsync(true);
				}
			}
			return true;
		}
		catch (Exception ex)
		{
			return false;
		}
	}
}
