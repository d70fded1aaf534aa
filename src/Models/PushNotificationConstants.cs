/*
 * Property names used in push notification templates. There is one message property per language,
 * plus a scheduled week number and year. The class also holds a Category metadata key and a format
 * for user-id tags whose two placeholders are filled in order.
 */
namespace CYVANO.JobApp.Native.Models;

// There are push notification properties that are added in BP, not here in the mobile app.
public static class PushNotificationConstants
{
    #region Template properties
        public const string MessageEnglishTemplateProperty = "MessageEnglish";
        public const string MessageDutchTemplateProperty = "MessageDutch";
        public const string MessageGermanTemplateProperty = "MessageGerman";
        public const string MessagePolishTemplateProperty = "MessagePolish";
        public const string MessagePortugeseTemplateProperty = "MessagePortuguese";
        public const string MessageSpanishTemplateProperty = "MessageSpanish";
        public const string MessageFrenchTemplateProperty = "MessageFrench";
        public const string MessageUkrainianTemplateProperty = "MessageUkrainian";
        public const string ScheduledWeekNumberTemplateProperty = "ScheduledWeekNumber";
        public const string ScheduledYearTemplateProperty = "ScheduledYear";
    #endregion

    #region Metadata properties
        /// <summary>
        /// With nameof, the value is "Category".
        /// </summary>
        public const string Category = nameof(Category);
    #endregion
    
    // Example: urn:www-velvador-com:user-id:1_10028825
    public const string UserIdTagTemplate = "urn:www-velvador-com:user-id:{0}_{1}";
}
