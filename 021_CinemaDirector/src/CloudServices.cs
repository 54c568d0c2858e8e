/*
 * Talks to the game server over HTTP for server time, the next leaderboard reset, weekly event
 * data, cloud save games and boss leaderboards. Every public call goes through RequestResource,
 * which builds the URL from the server base address, a resource path and an optional query, adds a
 * bearer header when a token is given, and hands the request to the web request manager. Each
 * answer arrives later in a callback that parses the JSON body and forwards a result code and a
 * value. Saves are sent as Base64 text in ASCII bytes and read back either from a JSON object with
 * a Base64 "data" field or as raw Base64. An expired token on the save calls logs the player out
 * and offers a fresh login, while PostScore instead asks for a new token and retries with it.
 */
using BelmeZa;
using I2.Loc;
using I2.Loc.SimpleJSON;
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;

/// <summary>
/// Its only state between requests is the cached rank entry filled by GetRank.
/// </summary>
internal class CloudServices
{
    /// <summary>
    /// Reads and writes share one path; GetSaveGame passes no body and PostSavegame passes the
    /// encoded save as the body.
    /// </summary>
    private static readonly string SAVE_RESOURCE_GET = "save/v2";
    private static readonly string SAVE_RESOURCE_POST = "save/v2";
    /// <summary>
    /// The placeholder is filled with the player id argument of the debug save calls, so id 123
    /// gives save/debug/123.
    /// </summary>
    private static readonly string SAVE_DEBUG_RESOURCE = "save/debug/{0}";
    private static readonly string TIME_RESOURCE = "time";
    private static readonly string LEADERBOARD_RESET = "leaderboard/reset";
    private static readonly string WEEKLY_EVENT_DATA = "monstrox";
    private static readonly string AUTH_HEADER_KEY = "Authorization";
    private static readonly string SCORES_RESOURCE = "leaderboard";
    private static readonly string BOARD_RESOURCE = "leaderboard/board";
    /// <summary>
    /// RequestResource puts this after a '?', so mission 7 gives leaderboard/board?mission=7.
    /// </summary>
    private static readonly string MISSION_QUERY = "mission=";

    /// <summary>
    /// Created on the first GetRank call and then updated in place, so every handler that got it
    /// sees later updates; rank and times keep their earlier values when a response lacks them.
    /// </summary>
    private ScoreEntry m_CloudScore;

    private static CloudServices instance;

    public CloudServices()
    {
    }

    /// <summary>
    /// Created on first access and reused from then on.
    /// </summary>
    public static CloudServices Instance
    {
        get
        {
            if (instance == null)
            {
                instance = new CloudServices();
            }
            return instance;
        }
    }

    public void GetTime(Action<EAsyncResult, DateTime> aResponseHandler)
    {
        // The server sends milliseconds since the Unix epoch in UTC; for example, 86400000 lands
        // exactly one day after the epoch.
        RequestResource(TIME_RESOURCE, null, null, null, ((result, response, responseBytes) =>
        {
            var servertime = DateTime.MinValue;
            if (result == EAsyncResult.SUCCESS)
            {
                // The result stays ERROR until the body parses, so a successful request whose body
                // parses to null reports ERROR with DateTime.MinValue.
                result = EAsyncResult.ERROR;
                var json = JSON.Parse(response);

                if (json != null)
                {
                    servertime = new DateTime(1970, 1, 1, 0, 0, 0, System.DateTimeKind.Utc).AddMilliseconds(json["time"].AsDouble);
                    result = EAsyncResult.SUCCESS;
                }
            }
            aResponseHandler(result, servertime);
        }));
    }

    public void GetGauntletNextTime(Action<EAsyncResult, double> aResponseHandler)
    {
        RequestResource(LEADERBOARD_RESET, null, null, null, ((result, response, responseBytes) =>
        {
            var nextTime = 0.0;
            if (result == EAsyncResult.SUCCESS)
            {
                result = EAsyncResult.ERROR;
                var json = JSON.Parse(response);

                if (json != null)
                {
                    // The nextReset number is passed on as the server sent it, with no conversion.
                    nextTime = json["nextReset"].AsDouble;
                    result = EAsyncResult.SUCCESS;
                }

            }
            aResponseHandler(result, nextTime);
        }));
    }

    public void GetWeeklyEventData(Action<EAsyncResult, double, int> aResponseHandler)
    {
        RequestResource(WEEKLY_EVENT_DATA, null, null, null, ((result, response, responseBytes) =>
        {
            var nextTime = 0.0;
            var monsterId = 0;
            if (result == EAsyncResult.SUCCESS)
            {
                result = EAsyncResult.ERROR;
                var json = JSON.Parse(response);

                if (json != null)
                {
                    nextTime = json["nextReset"].AsDouble;
                    // On any failure both values stay 0.
                    monsterId = json["bossId"].AsInt;
                    result = EAsyncResult.SUCCESS;
                }

            }
            aResponseHandler(result, nextTime, monsterId);
        }));
    }

    public void GetSaveGameDebug(string aPlayerIdFromLegoId, Action<EAsyncResult, byte[]> aResponseHandler)
    {
        // The debug path sends no token, so there is no expired-token handling here.
        RequestResource(string.Format(SAVE_DEBUG_RESOURCE, aPlayerIdFromLegoId), null, null, null, ((result, response, responseBytes) =>
        {
            if (result == EAsyncResult.SUCCESS)
            {
                OnGetSaveGameSuccess(response, responseBytes, aResponseHandler);
                return;
            }

            // Failure hands back an empty array rather than null.
            aResponseHandler(result, new byte[]{ });
        }));
    }

    public void GetSaveGame(string aAuthorizationToken, Action<EAsyncResult, byte[]> aResponseHandler)
    {
        RequestResource(SAVE_RESOURCE_GET, null, aAuthorizationToken, null, ((result, response, responseBytes) =>
        {
            // An expired token logs out and shows the login prompt, and the handler then still
            // gets TOKEN_EXPIRED with an empty array.
            if (result == EAsyncResult.TOKEN_EXPIRED)
            {
                OnTokenExpiredError();
            }
            else if (result == EAsyncResult.SUCCESS)
            {
                OnGetSaveGameSuccess(response, responseBytes, aResponseHandler);
                return;
            }

            aResponseHandler(result, new byte[]{});
        }));
    }

    private void OnGetSaveGameSuccess(string aSaveGameStringData, byte[] aSaveGameByteData, Action<EAsyncResult, byte[]> aResponseHandler)
    {
        byte[] fullData = null;

        // A body starting with '{' is treated as JSON with a Base64 "data" field, and anything
        // else as raw Base64 bytes. SUCCESS is reported even when decoding yields an empty array.
        if (aSaveGameStringData.IndexOf("{") == 0)
        {
            fullData = DecodeSaveGameDataFromJSON(aSaveGameStringData);
        }
        else
        {
            fullData = DecodeSaveGameData(aSaveGameByteData);
        }

        aResponseHandler(EAsyncResult.SUCCESS, fullData);
    }

    /// <summary>
    /// Works together with ParseSaveGameDataFromJson. Each "data" field is Base64-decoded, and if
    /// the decoded text starts with '{' it is unwrapped again. Any exception returns the fallback
    /// bytes passed in, or an empty array at the top level.
    /// </summary>
    private byte[] DecodeSaveGameDataFromJSON(string aJsonString, byte[] aSourceByteData = null)
    {
        byte[] byteArray = aSourceByteData == null ? new byte[0] : aSourceByteData;
        try
        {
            if (aJsonString.IndexOf("{") == 0)
            {
                byteArray = ParseSaveGameDataFromJson(aJsonString, byteArray);
            }
        }
        catch (Exception)
        {
        }

        return byteArray;
    }

    private byte[] ParseSaveGameDataFromJson(string aJsonString, byte[] aSourceByteData)
    {
        byte[] byteArray = aSourceByteData;
        var json = JSON.Parse(aJsonString);
        JSONNode dataJson = null;
        string dataString = null;

        if (json != null)
        {
            dataJson = json["data"];
            if (dataJson != null)
            {
                dataString = dataJson.Value;
                byteArray = Convert.FromBase64String(dataString);
                // The decoded bytes are passed as the fallback, so they become the result when the
                // inner text is not further JSON or fails to parse; each nested wrapper is
                // unwrapped one level per call.
                byteArray = DecodeSaveGameDataFromJSON(Encoding.ASCII.GetString(byteArray), byteArray);
            }
        }
        return byteArray;
    }

    private byte[] DecodeSaveGameData(byte[] aSaveGameResponse)
    {
        byte[] fullData;
        try
        {
            // The ASCII text of the body is Base64-decoded, and text that is not valid Base64
            // gives an empty array.
            string stringData = Encoding.ASCII.GetString(aSaveGameResponse);
            fullData = Convert.FromBase64String(stringData);
        }
        catch (Exception)
        {
            fullData = new byte[0];
        }
        return fullData;
    }


    /// <summary>
    /// The inverse of DecodeSaveGameData; for example, 3 bytes become 4 Base64 characters and so 4
    /// ASCII bytes.
    /// </summary>
    private byte[] EncodeSaveGameData(byte[] aOriginalByteSaveGame)
    {
        string stringData = Convert.ToBase64String(aOriginalByteSaveGame);
        byte[] fullData = Encoding.ASCII.GetBytes(stringData);
        return fullData;
    }

    public void PostSavegameDebug(string aPlayerIdFromLegoId, byte[] aSaveData, Action<EAsyncResult> aResponseHandler = null)
    {
        byte[] encodedDataToPost = EncodeSaveGameData(aSaveData);
        RequestResource(string.Format(SAVE_DEBUG_RESOURCE, aPlayerIdFromLegoId), null, null, encodedDataToPost, ((result, response, reponseBytes) =>
        {
            if (aResponseHandler != null)
            {
                aResponseHandler(result);
            }
        }));
    }

    public void PostSavegame(string aAuthorizationToken, byte[] aSaveData, Action<EAsyncResult> aResponseHandler = null)
    {
        // A null or empty save is refused before any request and reports ERROR; debug builds also
        // show a popup.
        if (aSaveData == null || aSaveData.Length == 0)
        {
            if (AppDebugIniUtility.Instance.IsDebugEnabled)
            {
                PopupManagerGame.Instance.ShowInfoPopup("DEBUG POPUP", "Trying to save on cloud with empty save game");
            }

            if (aResponseHandler != null)
            {
                aResponseHandler(EAsyncResult.ERROR);
            }
            return;
        }

        byte[] encodedDataToPost = EncodeSaveGameData(aSaveData);
        RequestResource(SAVE_RESOURCE_POST, null, aAuthorizationToken, encodedDataToPost, ((result, response, responseBytes) =>
        {
            // An expired token logs out and prompts a login, and the handler still receives
            // TOKEN_EXPIRED afterwards.
            if (result == EAsyncResult.TOKEN_EXPIRED)
            {
                OnTokenExpiredError();
            }

            if (aResponseHandler != null)
            {
                aResponseHandler(result);
            }
        }));
    }

    public void GetRank(string aAuthorizationToken, Action<EAsyncResult, ScoreEntry> aResponseHandler = null)
    {

        if (m_CloudScore == null)
        {
            m_CloudScore = new ScoreEntry();
        }
        RequestResource(SCORES_RESOURCE, null, aAuthorizationToken, null, (result, response, responseBytes) =>
        {
            if (result == EAsyncResult.SUCCESS)
            {
                JSONNode json = JSON.Parse(response);
                if (json != null)
                {
                    // Fields missing from the response leave the values from earlier calls in
                    // place.
                    if (json["rank"] != null)
                    {
                        m_CloudScore.m_Rank = json["rank"].AsInt;
                    }

                    if (json["times"] != null)
                    {
                        JSONArray array = json["times"].AsArray;
                        List<int> times = new List<int>();
                        for (int i = 0; i < array.Count; i++)
                        {
                            // Entries that fail to convert are skipped, so the stored array can be
                            // shorter than the server's list.
                            try
                            {
                                times.Add(array[i].AsInt);
                            }
                            catch
                            {

                            }
                        }
                        m_CloudScore.m_Times = times.ToArray();
                        // The server times are pushed into local boss progression only when a
                        // times field is present.
                        MonoSingleton<ProgressionManager>.Instance.BossProgressionManager.UdpateLocalScores(m_CloudScore);
                    }
                }
            }
            if (aResponseHandler != null)
            {
                // The handler gets the shared entry even on failure, holding whatever earlier
                // calls stored.
                aResponseHandler(result, m_CloudScore);
            }
        }
        );

    }

    /// <summary>
    /// The board of one weekly boss mission, read from its "scores" array; empty on failure.
    /// </summary>
    public void GetBoard(int aMissionId, Action<EAsyncResult, ScoreEntry[]> aResponseHandler)
    {
        RequestResource(BOARD_RESOURCE, MISSION_QUERY + aMissionId, null, null, (result, response, responseBytes) =>
        {
            List<ScoreEntry> scores = new List<ScoreEntry>();
            // A failed request or a missing scores array gives an empty array, while the result
            // code is passed through unchanged.
            JSONNode json = result == EAsyncResult.SUCCESS ? JSON.Parse(response) : null;
            JSONArray array = json != null ? json["scores"].AsArray : null;
            for (int i = 0; array != null && i < array.Count; i++)
            {
                scores.Add(ParseScoreEntry(array[i]));
            }
            aResponseHandler(result, scores.ToArray());
        });
    }

    /// <summary>
    /// The player's own entry for one weekly boss mission; null on failure.
    /// </summary>
    public void GetScore(string aAuthorizationToken, int aMissionId, Action<EAsyncResult, ScoreEntry> aResponseHandler)
    {
        // The token identifies the player whose entry is returned; there is no expired-token
        // handling here.
        RequestResource(SCORES_RESOURCE, MISSION_QUERY + aMissionId, aAuthorizationToken, null, (result, response, responseBytes) =>
        {
            JSONNode json = result == EAsyncResult.SUCCESS ? JSON.Parse(response) : null;
            aResponseHandler(result, json != null ? ParseScoreEntry(json) : null);
        });
    }

    private ScoreEntry ParseScoreEntry(JSONNode aJson)
    {
        ScoreEntry score = new ScoreEntry();
        score.m_Rank = aJson["rank"].AsInt;
        score.m_Score = aJson["score"].AsInt;
        score.m_Username = aJson["username"].Value;
        JSONArray powers = aJson["powers"].AsArray;
        // A missing powers array gives zero powers; each number is cast to EPower as it stands.
        score.m_Powers = new EPower[powers != null ? powers.Count : 0];
        for (int i = 0; i < score.m_Powers.Length; i++)
        {
            score.m_Powers[i] = (EPower)powers[i].AsInt;
        }
        return score;
    }

    public void PostScore(string aAuthorizationToken, Action<EAsyncResult> aResponseHandler = null)
    {
        // The body is {"times":[...]} built from local boss progression and sent as ASCII bytes.
        JSONClass payload = new JSONClass();
        payload["times"] = MonoSingleton<ProgressionManager>.Instance.BossProgressionManager.GetScoresJSONArray();

        byte[] encodedFormData = Encoding.ASCII.GetBytes(payload.ToString());

        RequestResource(SCORES_RESOURCE, null, aAuthorizationToken, encodedFormData,
            (result, response, aBytesResponse) =>
            {
                if (result == EAsyncResult.TOKEN_EXPIRED)
                {
                    if (AppDebugIniUtility.Instance.IsDebugEnabled)
                    {
                        PopupManagerGame.Instance.ShowInfoPopup("DEBUG POPUP", "Expired token detected while calling 'PostScore'.");
                    }

                    // The old token is captured so a retry happens only when a different,
                    // non-empty token arrives; otherwise the handler gets TOKEN_EXPIRED.
                    string oldToken = MonoSingleton<LegoIdManager>.Instance.Token;
                    LegoIdManager.OnTokenRetrievedDelegate TokenRefresh = null;
                    TokenRefresh = () =>
                    {
                        // It unsubscribes itself first, so one expiry triggers at most one retry
                        // from this handler.
                        MonoSingleton<LegoIdManager>.Instance.OnTokenReceived -= TokenRefresh;
                        if (MonoSingleton<LegoIdManager>.Instance.Token == oldToken ||
                            MonoSingleton<LegoIdManager>.Instance.Token == string.Empty)
                        {
                            if (aResponseHandler != null)
                            {
                                aResponseHandler(EAsyncResult.TOKEN_EXPIRED);
                            }
                        }
                        else
                        {
                            PostScore(MonoSingleton<LegoIdManager>.Instance.Token, aResponseHandler);
                        }
                    };
                    // It subscribes before RetrieveToken, so a token delivered during that call
                    // still reaches the handler.
                    MonoSingleton<LegoIdManager>.Instance.OnTokenReceived += TokenRefresh;
                    MonoSingleton<LegoIdManager>.Instance.RetrieveToken();
                }
                else
                {
                    if (result == EAsyncResult.SUCCESS)
                    {
                        JSONNode json = JSON.Parse(response);
                        if (json != null)
                        {
                            JSONNode statusCodeNode = json["statusCode"];
                            // A nonzero statusCode in the body turns a successful request into
                            // ERROR; a missing statusCode keeps SUCCESS.
                            if (statusCodeNode != null &&
                                statusCodeNode.AsInt != 0)
                            {
                                result = EAsyncResult.ERROR;
                            }
                        }
                    }

                    if (aResponseHandler != null)
                    {
                        aResponseHandler(result);
                    }
                }
            }
        );
    }

    private void RequestResource(string aResource, string aQueryString = null, string aAuthorizationToken = null, byte[] aPostData = null, Action<EAsyncResult, string, byte[]> aResponseHandler = null)
    {
        Dictionary<string, string> headers = new Dictionary<string, string>();

        // A null or empty token sends no Authorization header.
        if (string.IsNullOrEmpty(aAuthorizationToken) == false)
        {
            headers.Add(AUTH_HEADER_KEY, "Bearer " + aAuthorizationToken);
        }

        headers.Add("Content-Type", "application/json");
        // The headers are passed by ref so the manager can add its game-server headers to the same
        // dictionary.
        MonoSingleton<WebRequestManager>.Instance.AddGameServerHeader(ref headers);

        // Mission 3 becomes "?mission=3", and a missing query adds nothing.
        aQueryString = string.IsNullOrEmpty(aQueryString) ? string.Empty : "?" + aQueryString;

        // This gives "{base}/{resource}{query}", for example base/leaderboard/board?mission=3.
        string url = string.Format("{0}/{1}{2}", Where2GoManager.Instance.GameServerURL,
            aResource,
            aQueryString);

        MonoSingleton<WebRequestManager>.Instance.Request(url,
            headers,
            aPostData,
            aResponseHandler,
            false);
    }

    private void OnTokenExpiredError()
    {
        string title = LocalizationManager.GetTermTranslation("LegoIdError/Title", false, 0);
        string bodyMessage = LocalizationManager.GetTermTranslation("2017/LegoIdError/Desc", false, 0);
        // It logs out before showing the popup, and the OK button starts a new login.
        LegoIdManager.Instance.LogOut();
        PopupManagerGame.Instance.ShowInfoPopup(title, bodyMessage, OnPopupOkButtonAction);
    }

    private void OnPopupOkButtonAction()
    {
        LegoIdManager.Instance.LogIn("CloudServices: TokenExpired");
    }
}
