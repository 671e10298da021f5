using System;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;

// Deriving the Purchaser class from IStoreListener enables it to receive messages from Unity Purchasing.
public class IAPmanager : MonoBehaviour, IStoreListener
{
    public static string donation1 = "donation1";
    public static string donation5 = "donation5";
    public static string donation10 = "donation10";

    public GameObject donateMenu;

    // Our custom product indetifiers for IAPs of this app
    public static string[] iapIds = new string[] {
        "import_formats",
        "custom_matcaps",
        "custom_alphas"
    };

    private static IStoreController m_StoreController;
    // The Unity Purchasing system.
    private static IExtensionProvider m_StoreExtensionProvider;
    // The store-specific Purchasing subsystems.
    private Manager manager;
    public GameObject disableAdsBtn;
    public static IAPmanager instance;

    public GameObject iapPanel;
    public GameObject iapsHolder;
    public static int iapsCount = 0;

    static string encID(string id)
    {
        return enc.EncryptString(id, SystemInfo.deviceUniqueIdentifier);
    }

    public static class check
    {
        //check if import_formats is purhased
        public static bool import_formats()
        {
            return PlayerPrefs.HasKey(encID(iapIds[0]));
        }

        public static bool custom_matcaps()
        {
            return PlayerPrefs.HasKey(encID(iapIds[1]));
        }

        public static bool custom_alphas()
        {
            return PlayerPrefs.HasKey(encID(iapIds[2]));
        }
    }

	//return true if the iap initilazed and connected. false if no internet connection avlb
	public static bool iapOn()
	{
		return m_StoreController != null;
	}



    void Start()
    {
        instance = GetComponent<IAPmanager>();

        iapsCount = 0;
        for (int x = 0; x < iapIds.Length; x++)
        {
            if (PlayerPrefs.HasKey(enc.EncryptString(iapIds[x], SystemInfo.deviceUniqueIdentifier)))
            {
                iapsCount++;
            }
        }

        manager = GetComponent<Manager>();
        
        // If we haven't set up the Unity Purchasing reference
        if (m_StoreController == null)
        {
            // Begin to configure our connection to Purchasing
            InitializePurchasing();
        }
    }

    public void hideIAPpanel()
    {
        iapPanel.SetActive(false);
    }

    public void loadIaps()
    {
        iapPanel.SetActive(true);
        GameObject oneIap = iapsHolder.transform.GetChild(0).gameObject;
        oneIap.SetActive(false);
        for (int x = 1; x < iapsHolder.transform.childCount; x++)
        {
            Destroy(iapsHolder.transform.GetChild(x).gameObject);
        }

        if (m_StoreController == null)
        {
            iapPanel.SetActive(false);
            new Message("Failed to load Add-ons", "Please make sure you are connected to the internet and try again.", Message.type.ok, "Ok", string.Empty, Message.icon.error, null, null, "cancel", null);
            return;
        }

       

        iapsCount = 0;


        var products = m_StoreController.products;
        for (int x = 0; x < products.all.Length; x++)
        {
            if (products.all[x].definition.type == ProductType.NonConsumable)
            {

                GameObject go = Instantiate(oneIap, iapsHolder.transform);
                go.SetActive(true);

                go.transform.GetChild(1).GetComponent<Text>().text = products.all[x].metadata.localizedTitle;

                if (!products.all[x].hasReceipt)
                {
                    go.transform.GetChild(2).transform.GetChild(0).GetComponent<Text>().text = products.all[x].metadata.localizedPriceString;

                    string productID = products.all[x].definition.id;
                    go.transform.GetChild(2).GetComponent<Button>().onClick.AddListener(
                        () =>
                          {
							  if (!iapOn())
								  return;
                              BuyProductID(productID);
                              loadIaps();
                          });
                }
                else
                {
                    iapsCount++;
                    go.transform.GetChild(2).transform.GetChild(0).GetComponent<Text>().text = "Added";
                    go.transform.GetChild(2).GetComponent<Image>().color = new Color32(50, 100, 50, 255);
                    //save as setting value
                    string id = enc.EncryptString(products.all[x].definition.id, SystemInfo.deviceUniqueIdentifier);
                    PlayerPrefs.SetInt(id, 1);
                }
            }
        }
    }

    public void checkIAPs()
    {
        if (m_StoreController == null)
            return;

        iapsCount = 0;
        var products = m_StoreController.products;

        for (int x = 0; x < products.all.Length; x++)
        {
            if (products.all[x].definition.type == ProductType.NonConsumable)
            {
                if (!products.all[x].hasReceipt)
                {
                    string id = enc.EncryptString(products.all[x].definition.id, SystemInfo.deviceUniqueIdentifier);
                    if (PlayerPrefs.HasKey(id))
                        PlayerPrefs.DeleteKey(id);
                }
                else
                {
                    iapsCount++;
                    string id = enc.EncryptString(products.all[x].definition.id, SystemInfo.deviceUniqueIdentifier);
                    PlayerPrefs.SetInt(id, 1);
                }
            }
        }
    }

    public void InitializePurchasing()
    {
        // If we have already connected to Purchasing ...
        if (IsInitialized())
        {
            // ... we are done here.
            return;
        }

        // Create a builder, first passing in a suite of Unity provided stores.
        var builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());

        // Add the consumable donation products by their identifiers.
        builder.AddProduct(donation1, ProductType.Consumable);
        builder.AddProduct(donation5, ProductType.Consumable);
        builder.AddProduct(donation10, ProductType.Consumable);

        for (int x = 0; x < iapIds.Length; x++)
        {
            builder.AddProduct(iapIds[x], ProductType.NonConsumable);
        }

        // Kick off the remainder of the set-up with an asynchrounous call, passing the configuration 
        // and this class' instance. Expect a response either in OnInitialized or OnInitializeFailed.
        UnityPurchasing.Initialize(this, builder);
    }




    private bool IsInitialized()
    {
        // Only say we are initialized if both the Purchasing references are set.
        return m_StoreController != null && m_StoreExtensionProvider != null;
    }




    // This function will be called when the Donation1 button is touched.
    public void Donation1()
    {
		if (!iapOn())
			return;
        BuyProductID(donation1);
    }

    // This function will be called when the Donation5 button is touched.
    public void Donation5()
    {
		if (!iapOn())
			return;
		BuyProductID(donation5);
    }

    // This function will be called when the Donation10 button is touched.
    public void Donation10()
    {
		if (!iapOn())
			return;
        BuyProductID(donation10);
    }

    void BuyProductID(string productId)
    {
        // If Purchasing has been initialized ...
        if (IsInitialized())
        {
            // ... look up the Product reference with the general product identifier and the Purchasing 
            // system's products collection.
            Product product = m_StoreController.products.WithID(productId);

            // If the look up found a product for this device's store and that product is ready to be sold ... 
            if (product != null && product.availableToPurchase)
            {
                Debug.Log(string.Format("Purchasing product asychronously: '{0}'", product.definition.id));
                // ... buy the product. Expect a response either through ProcessPurchase or OnPurchaseFailed 
                // asynchronously.
                m_StoreController.InitiatePurchase(product);
            }
            // Otherwise ...
            else
            {
                showFailed();
                // ... report the product look-up failure situation  
                Debug.Log("BuyProductID: FAIL. Not purchasing product, either is not found or is not available for purchase");
            }
        }
        // Otherwise ...
        else
        {
            showFailed();
            // ... report the fact Purchasing has not succeeded initializing yet. Consider waiting longer or 
            // retrying initiailization.
            Debug.Log("BuyProductID FAIL. Not initialized.");
        }
    }


    public void RestorePurchases()
    {
        // If Purchasing has not yet been set up ...
        if (!IsInitialized())
        {
            // ... report the situation and stop restoring. Consider either waiting longer, or retrying initialization.
            Debug.Log("RestorePurchases FAIL. Not initialized.");
            return;
        }

        Debug.Log("RestorePurchases FAIL. Not supported on this platform. Current = " + Application.platform);
    }


    //  
    // --- IStoreListener
    //

    public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
    {
        // Purchasing has succeeded initializing. Collect our Purchasing references.
        Debug.Log("OnInitialized: PASS");

        // Overall Purchasing system, configured with products for this application.
        m_StoreController = controller;
        // Store specific subsystem, for accessing device-specific store features.
        m_StoreExtensionProvider = extensions;
    }


    public void OnInitializeFailed(InitializationFailureReason error)
    {
        // Purchasing set-up has not succeeded. Check error for reason. Consider sharing this reason with the user.
        Debug.Log("OnInitializeFailed InitializationFailureReason:" + error);
    }


    public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs args)
    {
        // A consumable product has been purchased by this user.
        if (args.purchasedProduct.definition.id.StartsWith("donation"))
        {
            donateMenu.SetActive(false);
        }
        // Or ... a non-consumable product has been purchased by this user.
        else
        {
            string id = enc.EncryptString(args.purchasedProduct.definition.id, SystemInfo.deviceUniqueIdentifier);
            PlayerPrefs.SetInt(id, 1);
        }

        return PurchaseProcessingResult.Complete;
    }

    public void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason)
    {
        if (product.definition.id.StartsWith("donation"))
        {
        }
    }

    void showFailed()
    {
        new Message("Donation", "Something went wrong, Your donation has not been sent.", Message.type.ok, "Ok", string.Empty, Message.icon.error, null, null, "cancel", null);
    }
}
