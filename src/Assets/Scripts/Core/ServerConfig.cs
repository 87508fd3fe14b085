/*
 * Keeps the client's server endpoints and session values in one lazily created shared instance.
 * The site and access-point addresses are recomputed on each read from the development-build flag.
 * The API host, asset bundle host, push URL, assets version and token are filled in later by
 * SetConfig, SetConfigFrom or SetConfigFromDebugInput. GetAccessPoint hands the access-point
 * address to the game proxy.
 */
using UnityEngine;
using LitJson;
using Jalriren.VO;
using Jalriren.Proxy;
using System.Text;
using System.Security.Cryptography;

namespace Jalriren.Core
{
public class ServerConfig
{
    public const string BANNER_URL = @"https://s3.game.example";
    public const int GAME_TYPE_JALRIREN = 1;
    public const int GAME_TYPE_GAMANIA = 2;
    public const int GAME_TYPE_NICO = 3;
    public const int GAME_TYPE_MOBILE = 10;

    /// <summary>
    /// Reads SITE_URL on every access, so it follows the current build flag instead of a value
    /// captured at startup.
    /// </summary>
    public string siteHost {
	get{
		return SITE_URL;
	}
    }

	public string fayeUrl { get; private set; }
    public string assetsVersion { get; set; }
    public string authenticityToken { get; private set; }
    public string apiHost { get; set; }
    public string assetBundleServer { get; private set; }

    /// <summary>
    /// Development builds get the staging site, and every other build gets the production site.
    /// </summary>
    public static string SITE_URL {
	    get {	    
		    if (App.Instance.IsDevelopmentBuild) {
			    return @"https://staging.game.example";
		    }
		    return @"https://www.game.example";
	    }
    }
    public static string ENCYCLOPEDIA_URL { get { return @"http://www.encyclopedia.example"; } }
    public static string ACCESS_POINT_URL {
	    get {	    
		    return SITE_URL;
	    }    
    }

    /// <summary>
    /// The first three values are overwritten unconditionally, so the JSON must carry all three
    /// entries. client_id reaches the loader only when its entry is non-null.
    /// </summary>
    public void SetConfig(JsonData json)
    {
        fayeUrl = (string)json["faye_url"];
        assetsVersion = (string)json["assets_version"];
        authenticityToken = (string)json["authenticity_token"];
        if (json["client_id"] != null) {
            App.loader.client_id = (string)json["client_id"];
        }
    }

    /// <summary>
    /// When api_host is null, both hosts keep their previous values, because asset_host is copied
    /// only together with api_host. The badge data is replaced by a fresh BadgeVO on every call.
    /// </summary>
    public void SetConfigFrom(AccessPointVO accessPointVO)
    {
        if (accessPointVO.api_host != null) {
            this.apiHost = accessPointVO.api_host;
            this.assetBundleServer = accessPointVO.asset_host;
        }
        App.core.badgeVO = new BadgeVO();
        App.core.badgeVO.UpdateHomeInformation(accessPointVO.lastUpdatedInformationAt);

        Debug.logger.Log("game server:" + ServerConfig.Instance.apiHost);
    }

    public void SetConfigFromDebugInput(string hostAndPort) {
        this.apiHost = hostAndPort;

        // IndexOf returning 0 means the input starts with that prefix. The staging API prefix is
        // tested first and maps to the staging asset host, and the production prefix maps to the
        // production asset host. Any other input serves as its own asset bundle server.
        if (hostAndPort.IndexOf(@"https://api.staging.game.example") == 0)
        {
            this.assetBundleServer = @"https://asset.staging.game.example";
        }
        else if (hostAndPort.IndexOf(@"https://api.game.example") == 0)
        {
            this.assetBundleServer = @"https://asset.game.example";
        }
        else
        {
            this.assetBundleServer = hostAndPort;
        }
        Debug.logger.Log("Debug game server:" + ServerConfig.Instance.apiHost);
    }

    public void GetAccessPoint(string version, string buildNum, System.Action<string> callback) {
        App.proxy.gameProxy.GetAccessPoint(ACCESS_POINT_URL, version, buildNum, callback);
    }

    /// <summary>
    /// Returns the MD5 of the UTF-8 bytes as lowercase hex with two characters per byte, so the
    /// result is always 32 characters long.
    /// </summary>
    private static string  calcMd5(string srcStr)
    {
        MD5 md5 = MD5.Create();

        //文字列をbyte型配列に変換する
        byte[] srcBytes = Encoding.UTF8.GetBytes(srcStr);

        //byte型配列を渡して、ハッシュ値を求める（byte[]型で返される）
        byte[] destBytes = md5.ComputeHash(srcBytes);

        //byte型配列を16進数の文字列に変換
        StringBuilder destStrBuilder = new StringBuilder();

        foreach (byte b in destBytes)
        {
            destStrBuilder.Append(b.ToString("x2"));
        }

        return destStrBuilder.ToString();
    }

    private static ServerConfig _instance;

    /// <summary>
    /// Creates the instance on first read and returns that same object afterwards.
    /// </summary>
    public static ServerConfig Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = new ServerConfig();
            }

            return _instance;
        }
    }
}
}
