/*
 * Opens the platform mail composer with a feedback mail prefilled with localized device and app
 * details, and returns false without opening anything when the device cannot compose mail.
 */
using Microsoft.Maui.ApplicationModel.Communication;
using CYVANO.JobApp.Native.Resources.Strings;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace CYVANO.JobApp.Native.Services;

public static class EmailService
{
    public static async Task<bool> ComposeFeedbackMail()
    {
        var mailer = Email.Default;
        if (mailer.IsComposeSupported)
        {
            string[] recipients = ["feedback@jobapp.example"];

            var subject = $"{AppResources.FeedbackEmail_Subject} {AppInfo.Current.Name}";
            var message = new EmailMessage
            {
                Subject = subject,
                Body = CreateMessageBody(),
                BodyFormat = EmailBodyFormat.PlainText,
                To = new List<string>(recipients),
            };
            // True means the composer was started; whether the user actually sends the mail is not
            // reported.
            await mailer.ComposeAsync(message);
            return true;
        }

        return false; // Email not supported
    }

    private static string CreateMessageBody()
    {
        var deviceInfo = DeviceInformationService.GetDeviceInformation();

        // Raw string indentation is stripped up to the closing quotes; the body ends with the
        // feedback label so the user types below it, and the OS name and version are joined with a
        // hyphen.
        return $"""
            {AppResources.FeedbackEmail_DeviceInfo}:
            {AppResources.FeedbackEmail_DeviceOS}: {deviceInfo.OperatingSystemName}-{deviceInfo.OperatingSystemVersion}
            {AppResources.FeedbackEmail_DeviceModel}: {deviceInfo.DeviceModel}
            {AppResources.FeedbackEmail_AppVersion}: {deviceInfo.AppFunctionalVersion} {deviceInfo.AppTechnicalVersion}

            {AppResources.FeedbackEmail_FeedbackMessage}:
            """;
    }
}
