/*
 * Shows the player's free and charged point balances on the BuyInformation scene. Load fetches the
 * balances through the payment shop proxy, then loads the scene and passes the result to
 * Initialize, which stores it and fills both text fields.
 */
using Jalriren.Core;
using Jalriren.VO;
using UnityEngine;
using UnityEngine.UI;

namespace Jalriren.SceneController
{
	public class BuyInformationSceneController : SceneControllerBase
	{
		[SerializeField]
		private Text _freePointText;
		[SerializeField]
		private Text _chargePointText;
		private BuyInformationVO _buyInformationVO;

		public override string sceneName
		{
			get { return "BuyInformation"; }
		}

		protected override void Awake()
		{
			base.Awake();
		}

		public static void Load()
		{
			// The data is fetched before the scene is loaded, and Initialize runs inside the
			// scene-load callback.
			App.proxy.paymentShopProxy.BuyInformation((buyInformationVO) =>
			{
				SceneLoader.Instance.LoadSceneAsync("BuyInformation", (controller) =>
				{
					var buyInformationSceneController = controller as BuyInformationSceneController;
					buyInformationSceneController.Initialize(buyInformationVO);
				});
			});
		}

		public void Initialize(BuyInformationVO buyInformationVO)
		{
			_buyInformationVO = buyInformationVO;
			setBuyInformation();
		}

		public void setBuyInformation()
		{
			// N0 adds group separators and no decimals, e.g. 12345 shows as 12,345 under an
			// English culture.
			_freePointText.text = _buyInformationVO.free_point.ToString("N0");
			_chargePointText.text = _buyInformationVO.charge_point.ToString("N0");
		}
	}
}
