using ELLEDEX;
using ELLEDEX.IAP;

namespace CR.Managers
{
    /// <summary>
    /// Roadworks purchases: who is a full user, and the full version bought from the offer panel behind
    /// the parental calculator.
    /// </summary>
    public class IAPPurchaserRoadworks : Singleton<IAPPurchaserRoadworks>
    {
        GetFullVersionCanvasOptionsCR canvasOptions;

        public static bool IsPremiumUser { get { return DataRoadworks.IsPremiumUser; } }

        public void SetCanvasOptions(GetFullVersionCanvasOptionsCR canvasOptions)
        {
            this.canvasOptions = canvasOptions;
        }

        /// <summary>
        /// The parent answers the calculator first; only a right answer asks the store for the product.
        /// </summary>
        public void OpenCalculatorAndSetToBuyProduct()
        {
            UIManager.ParentsVerificationTools.OpenCalculator(() => Singleton<IAPManager>.Instance.BuyProductWithID("full_product"));
        }
    }
}
