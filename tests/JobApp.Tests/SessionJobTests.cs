using CYVANO.JobApp.Native;
using Microsoft.Maui.Storage;

namespace CYVANO.JobApp.Tests;

/// <summary>Jobs 1, 2, 9, 10 and 11: a session through its whole life.</summary>
public class SessionJobTests : PhoneTest
{
    [Fact]
    public void Job1_AStartWithoutASessionShowsTheSignInPage()
    {
        Assert.Equal("LoginPage", PageName);
        Assert.Equal($"{RootUrl}/identity/login?returnUrl=/signin", Address);
    }

    [Fact]
    public void Job2_SigningInEndsOnTheMainPageWithThePortalsTabBar()
    {
        SignIn();

        Assert.Equal("MainPage", PageName);
        Assert.Contains("tabs: [Home] | Jobs | Schedule | Payslips | Menu", Screen);
        Assert.Equal(RootUrl, Address);
    }
}
