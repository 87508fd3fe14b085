/*
 * Sends game events to AppsFlyer as rich events. A single instance is created on first access to
 * Instance. Each track method builds a string-to-string dictionary of event values and passes it,
 * with a fixed event name, to AppsFlyer.trackRichEvent. trackPurchase takes its price from the
 * list it is given, and trackRankUp reads the player and unit list from App.core.
 * trackCreatedPlayer also sends a login event, so one call produces two events.
 */
using Jalriren.Core;
using Jalriren.VO;
using System.Collections.Generic;
using UniLinq;

public class AppsFlyerManager
{
  private static AppsFlyerManager _instance;

  public AppsFlyerManager()
  {
  }

  public static AppsFlyerManager Instance
  {
    get
    {
      // The instance is created on the first read and the same object is returned after that.
      if (_instance == null) _instance = new AppsFlyerManager();
      return _instance;
    }
  }

  public void trackPurchase( List<PaymentShopVO> vos , string productId)
  {
    // Entries are matched only on android_product_id. If nothing matches, the method returns
    // before any event is sent.
    var shopVO = vos.FirstOrDefault(a => a.android_product_id == productId);

    if (shopVO == null) return;

    var eventValues = new Dictionary<string, string>();


    var af_content_id = productId;					                 // 【必須】
    var af_content_type = "power";										         // 【必須】
    // Price and revenue are the same shop price string. Quantity is always 1 and currency is
    // always JPY, so a shop price of 480 sends af_price "480" and af_revenue "480".
    var af_price = shopVO.price.ToString();										 // 【必須】
    var af_revenue = shopVO.price.ToString();										       // 【必須】
    var af_quantity = "1";										       // 【必須】
    var af_currency = "JPY";										       // 【必須】

    eventValues.Add("af_content_id", af_content_id);
    eventValues.Add("af_content_type", af_content_type);
    eventValues.Add("af_price", af_price);
    eventValues.Add("af_revenue", af_revenue);
    eventValues.Add("af_quantity", af_quantity);
    eventValues.Add("af_currency", af_currency);

    AppsFlyer.trackRichEvent("af_purchase", eventValues);
  }


  public void trackRankUp( )
  {
    PlayerVO playerVO = App.core.playerVO;
    var unitVOs = App.core.unitVOs;
    var eventValues = new Dictionary<string, string>();
    var af_level = playerVO.rank.ToString();										        // 【必須】
    // af_param_1 is the number of units in App.core.unitVOs, and af_param_2 is the player's
    // current area code.
    var af_param_1 = unitVOs.Count.ToString();												// 【必須】
    var af_param_2 = playerVO.current_area_code.ToString();												// 【必須】

    eventValues.Add("af_level", af_level);
    eventValues.Add("af_param_1", af_param_1);
    eventValues.Add("af_param_2", af_param_2);

    AppsFlyer.trackRichEvent("af_level_achieved", eventValues);
  }

  public void trackCreatedPlayer(  )
  {
    var method = "none";

    // The twitter check runs second, so it wins when both tokens are set. When neither token is
    // set, "none" is sent.
    if (LoginID.Instance.facebookToken != null) method = "facebook";
    if (LoginID.Instance.twitterToken != null) method = "twitter";

    var eventValues = new Dictionary<string, string>();
    eventValues.Add("af_registration_method", method);

    AppsFlyer.trackRichEvent("af_complete_registration", eventValues);

    trackLogin();//登録したら初回ログイン扱い
  }

  public void trackLogin( )
  {
    var eventValues = new Dictionary<string, string>();

    // The login event is sent with an empty value dictionary.
    AppsFlyer.trackRichEvent("af_login", eventValues);

  }


  public void trackTutorial( int  tutorialKind )
  {
    //チュートリアルの最後で行動する
    //af_success : 成功の場合は"1"
    //af_content_id : チュートリアルの表示コードを記録してください
    var af_success		= "1";
    var af_content_id = tutorialKind.ToString();


    var eventValues = new Dictionary<string, string>();

    eventValues.Add("af_success", af_success);
    eventValues.Add("af_content_id", af_content_id);

    AppsFlyer.trackRichEvent("af_tutorial_completion", eventValues );
  }

  public void trackSpentingPower( SpentPowerType type, int amount  )
  {
    var af_price = amount.ToString();
    var af_content_type = "power"; // 【必須】
    // The content id is the enum member's name, so SpentPowerType.Gacha sends "Gacha". The spent
    // amount goes out as af_price.
    var af_content_id = type.ToString();

    var eventValues = new Dictionary<string, string>();

    eventValues.Add("af_price", af_price);
    eventValues.Add("af_content_type", af_content_type);
    eventValues.Add("af_content_id", af_content_id);

    AppsFlyer.trackRichEvent("af_spent_credits", eventValues);

  }

  /// <summary>
  /// Member names, not numeric values, reach AppsFlyer through ToString. Renaming a member changes
  /// the reported content id.
  /// </summary>
  public enum SpentPowerType
  {
    Ap , Gacha , Shop , ExpandKeyRing
  }
}
