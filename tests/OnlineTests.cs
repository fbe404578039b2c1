using System;
using System.Linq;
using UnityEngine;
using Xunit;

// The online screens against the game server stand-in that OnlineServer starts.
public class OnlineTests : MenuTest
{
    // Frames run while the server's reply is awaited, in real time.
    static void WaitFor(Func<bool> done)
    {
        for (int i = 0; i < 500 && !done(); i++)
        {
            EngineHost.RunFrames(1);
            System.Threading.Thread.Sleep(10);
        }
        Program.Settle();
    }

    void Network(string button, string reply)
    {
        Click(button);
        WaitFor(() => EngineHost.Drawn.Any(t => t.StartsWith(reply)));
    }

    [Fact]
    public void AnAccountIsMadeLoggedIntoChangedAndLeft()
    {
        StartProgram();
        Click("Create Account");
        Click("I accept the terms of the License Agreement");
        Click("Continue");
        Type("Email", "cara@example.com");
        Type("ConfirmEmail", "cara@example.com");
        Type("Password", "first");
        Type("Name", "Cara");
        Click("Create");
        WaitFor(() => Drawn("[Play Online]"));

        Click("Play Online");
        Type("Email", "cara@example.com");
        Type("Password", "wrong");
        Network("Log In", "Invalid user name or password.");
        Assert.False(OnlineInfoManager.Instance.IsLoggedIn);
        Click("Cancel");
        Type("Password", "first");
        Network("Log In", "[Cara");
        Assert.Equal("cara@example.com", OnlineInfoManager.Instance.PlayerEmail);
        Assert.True(OnlineInfoManager.Instance.IsLoggedIn);

        Click("Change Password");
        Type("NewPassword", "second");
        Type("ConfirmPassword", "other");
        Click("Change");
        Assert.True(Drawn("Passwords do not match."));
        Click("OK");
        Type("ConfirmPassword", "second");
        Network("Change", "Password Changed.");
        Click("OK");
        Click("Back");

        Network("Profile", "Level 1    0/5 wins");
        Click("Log Out");
        Assert.False(OnlineInfoManager.Instance.IsLoggedIn);
        Type("Email", "cara@example.com");
        Network("Forgot Password", "A new password has been sent to cara@example.com.");
        Click("OK");
        Type("Password", "second");
        Network("Log In", "[Cara");
    }

    [Fact]
    public void ABadRegistrationCodeIsRefusedWithTheServersMessage()
    {
        StartProgram();
        Click("Play Online");
        Click("Get An Account");
        Type("Code1", "abcd");
        Type("Code2", "efgh");
        Type("Code3", "ijkl");
        Network("Validate", "This code is not valid.");
        Assert.Null(GameObject.Find("OnlineRegisterScreen"));
        Click("Cancel");
        Assert.True(Drawn("[Validate]"));
    }
}
