using Newtonsoft.Json.Linq;

/// <summary>
/// Who the account service says is logged in: its JSON answer's responseData carries the name,
/// the email and the two tokens.
/// </summary>
public class OnlineInfo
{
    public string UserName;
    public string Email;
    public string Token;
    public string SecondaryToken;

    public static OnlineInfo CreateFromJson(JObject login)
    {
        JToken data = login["responseData"];
        return new OnlineInfo {
            UserName = (string)data["userName"],
            Email = (string)data["email"],
            Token = (string)data["token"],
            SecondaryToken = (string)data["secondaryToken"],
        };
    }
}
