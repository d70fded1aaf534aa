using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Diagnostics;
using System.Globalization;
using System.Resources;
using System.Runtime.CompilerServices;

namespace CYVANO.JobApp.Native.Resources.Strings;

[GeneratedCode("System.Resources.Tools.StronglyTypedResourceBuilder", "17.0.0.0")]
[DebuggerNonUserCode]
[CompilerGenerated]
internal class AppResources
{
  private static ResourceManager resourceMan;
  private static CultureInfo resourceCulture;

  internal AppResources()
  {
  }

  [EditorBrowsable(EditorBrowsableState.Advanced)]
  internal static ResourceManager ResourceManager
  {
    get
    {
      if (CYVANO.JobApp.Native.Resources.Strings.AppResources.resourceMan == null)
        CYVANO.JobApp.Native.Resources.Strings.AppResources.resourceMan = new ResourceManager("CYVANO.JobApp.Native.Resources.Strings.AppResources", typeof (CYVANO.JobApp.Native.Resources.Strings.AppResources).Assembly);
      return CYVANO.JobApp.Native.Resources.Strings.AppResources.resourceMan;
    }
  }

  [EditorBrowsable(EditorBrowsableState.Advanced)]
  internal static CultureInfo Culture
  {
    get => CYVANO.JobApp.Native.Resources.Strings.AppResources.resourceCulture;
    set => CYVANO.JobApp.Native.Resources.Strings.AppResources.resourceCulture = value;
  }

  internal static string AppName
  {
    get => CYVANO.JobApp.Native.Resources.Strings.AppResources.ResourceManager.GetString(nameof (AppName), CYVANO.JobApp.Native.Resources.Strings.AppResources.resourceCulture);
  }

  internal static string Faq_Url
  {
    get => CYVANO.JobApp.Native.Resources.Strings.AppResources.ResourceManager.GetString(nameof (Faq_Url), CYVANO.JobApp.Native.Resources.Strings.AppResources.resourceCulture);
  }

  internal static string FeedbackEmail_AppVersion
  {
    get => CYVANO.JobApp.Native.Resources.Strings.AppResources.ResourceManager.GetString(nameof (FeedbackEmail_AppVersion), CYVANO.JobApp.Native.Resources.Strings.AppResources.resourceCulture);
  }

  internal static string FeedbackEmail_DeviceInfo
  {
    get => CYVANO.JobApp.Native.Resources.Strings.AppResources.ResourceManager.GetString(nameof (FeedbackEmail_DeviceInfo), CYVANO.JobApp.Native.Resources.Strings.AppResources.resourceCulture);
  }

  internal static string FeedbackEmail_DeviceModel
  {
    get => CYVANO.JobApp.Native.Resources.Strings.AppResources.ResourceManager.GetString(nameof (FeedbackEmail_DeviceModel), CYVANO.JobApp.Native.Resources.Strings.AppResources.resourceCulture);
  }

  internal static string FeedbackEmail_DeviceOS
  {
    get => CYVANO.JobApp.Native.Resources.Strings.AppResources.ResourceManager.GetString(nameof (FeedbackEmail_DeviceOS), CYVANO.JobApp.Native.Resources.Strings.AppResources.resourceCulture);
  }

  internal static string FeedbackEmail_FeedbackMessage
  {
    get => CYVANO.JobApp.Native.Resources.Strings.AppResources.ResourceManager.GetString(nameof (FeedbackEmail_FeedbackMessage), CYVANO.JobApp.Native.Resources.Strings.AppResources.resourceCulture);
  }

  internal static string FeedbackEmail_Subject
  {
    get => CYVANO.JobApp.Native.Resources.Strings.AppResources.ResourceManager.GetString(nameof (FeedbackEmail_Subject), CYVANO.JobApp.Native.Resources.Strings.AppResources.resourceCulture);
  }

  internal static string Label_Close
  {
    get => CYVANO.JobApp.Native.Resources.Strings.AppResources.ResourceManager.GetString(nameof (Label_Close), CYVANO.JobApp.Native.Resources.Strings.AppResources.resourceCulture);
  }

  internal static string Label_DefaultErrorMessage
  {
    get => CYVANO.JobApp.Native.Resources.Strings.AppResources.ResourceManager.GetString(nameof (Label_DefaultErrorMessage), CYVANO.JobApp.Native.Resources.Strings.AppResources.resourceCulture);
  }

  internal static string Label_Error
  {
    get => CYVANO.JobApp.Native.Resources.Strings.AppResources.ResourceManager.GetString(nameof (Label_Error), CYVANO.JobApp.Native.Resources.Strings.AppResources.resourceCulture);
  }

  internal static string Label_Faq
  {
    get => CYVANO.JobApp.Native.Resources.Strings.AppResources.ResourceManager.GetString(nameof (Label_Faq), CYVANO.JobApp.Native.Resources.Strings.AppResources.resourceCulture);
  }

  internal static string Label_Feedback
  {
    get => CYVANO.JobApp.Native.Resources.Strings.AppResources.ResourceManager.GetString(nameof (Label_Feedback), CYVANO.JobApp.Native.Resources.Strings.AppResources.resourceCulture);
  }

  internal static string Label_FeedbackEmailConfirm
  {
    get => CYVANO.JobApp.Native.Resources.Strings.AppResources.ResourceManager.GetString(nameof (Label_FeedbackEmailConfirm), CYVANO.JobApp.Native.Resources.Strings.AppResources.resourceCulture);
  }

  internal static string Label_FeedbackEmailFailed
  {
    get => CYVANO.JobApp.Native.Resources.Strings.AppResources.ResourceManager.GetString(nameof (Label_FeedbackEmailFailed), CYVANO.JobApp.Native.Resources.Strings.AppResources.resourceCulture);
  }

  internal static string Label_Logout
  {
    get => CYVANO.JobApp.Native.Resources.Strings.AppResources.ResourceManager.GetString(nameof (Label_Logout), CYVANO.JobApp.Native.Resources.Strings.AppResources.resourceCulture);
  }

  internal static string Label_Menu
  {
    get => CYVANO.JobApp.Native.Resources.Strings.AppResources.ResourceManager.GetString(nameof (Label_Menu), CYVANO.JobApp.Native.Resources.Strings.AppResources.resourceCulture);
  }

  internal static string Label_No
  {
    get => CYVANO.JobApp.Native.Resources.Strings.AppResources.ResourceManager.GetString(nameof (Label_No), CYVANO.JobApp.Native.Resources.Strings.AppResources.resourceCulture);
  }

  internal static string Label_NoNetwork
  {
    get => CYVANO.JobApp.Native.Resources.Strings.AppResources.ResourceManager.GetString(nameof (Label_NoNetwork), CYVANO.JobApp.Native.Resources.Strings.AppResources.resourceCulture);
  }

  internal static string Label_NoNetworkMessage
  {
    get => CYVANO.JobApp.Native.Resources.Strings.AppResources.ResourceManager.GetString(nameof (Label_NoNetworkMessage), CYVANO.JobApp.Native.Resources.Strings.AppResources.resourceCulture);
  }

  internal static string Label_Preferences
  {
    get => CYVANO.JobApp.Native.Resources.Strings.AppResources.ResourceManager.GetString(nameof (Label_Preferences), CYVANO.JobApp.Native.Resources.Strings.AppResources.resourceCulture);
  }

  internal static string Label_Refresh
  {
    get => CYVANO.JobApp.Native.Resources.Strings.AppResources.ResourceManager.GetString(nameof (Label_Refresh), CYVANO.JobApp.Native.Resources.Strings.AppResources.resourceCulture);
  }

  internal static string Label_Theme
  {
    get => CYVANO.JobApp.Native.Resources.Strings.AppResources.ResourceManager.GetString(nameof (Label_Theme), CYVANO.JobApp.Native.Resources.Strings.AppResources.resourceCulture);
  }

  internal static string Label_Update
  {
    get => CYVANO.JobApp.Native.Resources.Strings.AppResources.ResourceManager.GetString(nameof (Label_Update), CYVANO.JobApp.Native.Resources.Strings.AppResources.resourceCulture);
  }

  internal static string Label_UpdateAppVersion
  {
    get => CYVANO.JobApp.Native.Resources.Strings.AppResources.ResourceManager.GetString(nameof (Label_UpdateAppVersion), CYVANO.JobApp.Native.Resources.Strings.AppResources.resourceCulture);
  }

  internal static string Label_Yes
  {
    get => CYVANO.JobApp.Native.Resources.Strings.AppResources.ResourceManager.GetString(nameof (Label_Yes), CYVANO.JobApp.Native.Resources.Strings.AppResources.resourceCulture);
  }

  internal static string Theme_Description_System
  {
    get => CYVANO.JobApp.Native.Resources.Strings.AppResources.ResourceManager.GetString(nameof (Theme_Description_System), CYVANO.JobApp.Native.Resources.Strings.AppResources.resourceCulture);
  }

  internal static string Theme_DisplayName_Dark
  {
    get => CYVANO.JobApp.Native.Resources.Strings.AppResources.ResourceManager.GetString(nameof (Theme_DisplayName_Dark), CYVANO.JobApp.Native.Resources.Strings.AppResources.resourceCulture);
  }

  internal static string Theme_DisplayName_Light
  {
    get => CYVANO.JobApp.Native.Resources.Strings.AppResources.ResourceManager.GetString(nameof (Theme_DisplayName_Light), CYVANO.JobApp.Native.Resources.Strings.AppResources.resourceCulture);
  }

  internal static string Theme_DisplayName_System
  {
    get => CYVANO.JobApp.Native.Resources.Strings.AppResources.ResourceManager.GetString(nameof (Theme_DisplayName_System), CYVANO.JobApp.Native.Resources.Strings.AppResources.resourceCulture);
  }
}
