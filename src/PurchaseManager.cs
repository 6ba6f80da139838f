using UnityEngine;
using System;
using System.Collections.Generic;

public class PurchaseManager : SingletonMonoBehaviour<PurchaseManager>
{
    public static readonly string CONNECT_ID = "purchase";
    public GameObject windowPrefab;
    private PlayMakerFSM fsm;
    private MPurchaseItems item;

    public Action onFinishedAction = null;
    public Action onErroredAction = null;

    public bool isInit = false;

    public bool isLoadProducts = false;

    private int money;

    private string order_id;

    public enum ErrorCode
    {
        PAID = 1,
        RECEIPT_ERROR = 2,
        STORE_ERROR = 5,
    }

    public bool IsIdle
    {
        get
        {
            return fsm.ActiveStateName.Equals("Idle");
        }
    }

    public bool IsReady
    {
        get
        {
            return fsm.ActiveStateName.Equals("Ready");
        }
    }

    public bool IsConnectApp
    {
        get
        {
            return fsm.ActiveStateName == "ConnectAppStore";
        }
    }

    public bool HasReceipt
    {
        get
        {
            string txt = EncryptPrefs.GetString("receipt", string.Empty);
            if (string.IsNullOrEmpty(txt))
                return false;

            Dictionary<string, object> dictionary = Serializer.Deserialize(txt) as Dictionary<string, object>;

            if (dictionary == null)
                return false;

            List<string> ss2 = new List<string>(dictionary.Keys);

            if (ss2.Count > 0)
                return true;

            return false;
        }
    }

    protected override void Awake()
    {
        base.Awake();

        fsm = GetComponent<PlayMakerFSM>();
    }

    public void ShowConfrimWindow(MPurchaseItems item)
    {
        this.item = item;
        var confirmWindow = SingletonMonoBehaviour<Common>.Instance.CurrentSceneManager.SetMessageWindow<PurchaseConfirmWindow>(windowPrefab);
        confirmWindow.SetInfo(item, () => GoNext(), onErroredAction);
    }

    public void ConnectReady()
    {
        SingletonMonoBehaviour<TouchManager>.Instance.DisableTouch();

        SingletonMonoBehaviour<BlackPanelManager>.Instance.Show(CONNECT_ID);
    }

    private void OnInit()
    {
        isInit = false;
        isLoadProducts = false;
    }

    private void OnInitialize()
    {
#if UNITY_ANDROID
        GoogleIAB.init(androidKey);
#endif
    }

    private void OnBeforeLoadProduct()
    {
        isInit = true;
    }

    private void OnLoadProduct()
    {
        List<MPurchaseItems> items = MPurchaseItems.FindAll((MPurchaseItems obj) => obj.IsAndroid && obj.IsPeriod);

        List<string> ids = new List<string>();
        foreach (var i in items)
        {
            if (!ids.Contains(i.ProductId))
                ids.Add(i.ProductId);
        }
        GoogleIAB.queryInventory(ids.ToArray());
    }

    private void OnReady()
    {
        isLoadProducts = true;
    }

    private void OnReloadProductData()
    {
        ConnectReady();
        Positive();
    }

    private void OnConfirmReloadProductData()
    {
        SingletonMonoBehaviour<TouchManager>.Instance.SetTouchEnable();
        SingletonMonoBehaviour<Common>.Instance.CurrentSceneManager.OpenSingleMessageWindow("購入不可", "App内での購入が\n不可能になっています\n\n「設定」→「一般設定」より\n「App内での購入」\nを許可してください", ()=>
            {
                SingletonMonoBehaviour<TouchManager>.Instance.DisableTouch();
                SingletonMonoBehaviour<SoundManager>.Instance.PlaySE(SoundManager.SEPath.CLICK);
                Negative();
            }, "OK");
    }

    private void OnPurchaseConsumeCheck()
    {
        Negative();
    }

    private void OnConsumeAllProduct()
    {
        GoogleIAB.consumeProduct(item.ProductId);
    }

    private void OnConfirmClearProduct()
    {
        SingletonMonoBehaviour<TouchManager>.Instance.SetTouchEnable();
        SingletonMonoBehaviour<Common>.Instance.CurrentSceneManager.OpenDoubleMessageWindow("接続エラー", "接続に失敗しました\nリトライしますか？", ()=>
            {
                SingletonMonoBehaviour<TouchManager>.Instance.DisableTouch();
                SingletonMonoBehaviour<SoundManager>.Instance.PlaySE(SoundManager.SEPath.CLICK);
                Positive();
            }, ()=>
            {
                SingletonMonoBehaviour<TouchManager>.Instance.DisableTouch();
                SingletonMonoBehaviour<SoundManager>.Instance.PlaySE(SoundManager.SEPath.CANCEL);
                Negative();
            }, "はい", "いいえ");
    }

    private void OnReceiptCheck()
    {
        string txt = EncryptPrefs.GetString("receipt", string.Empty);

        if (string.IsNullOrEmpty(txt))
        {
            Positive();
        }
        else
        {
            Negative();
        }
    }

    private void OnConfirmSendReceipt()
    {
        SingletonMonoBehaviour<TouchManager>.Instance.SetTouchEnable();
        SingletonMonoBehaviour<Common>.Instance.CurrentSceneManager.OpenDoubleMessageWindow("中断データ発見", "中断した購入記録を発見しました\n記録を送信して購入処理を完了させてください", ()=>
            {
                SingletonMonoBehaviour<SoundManager>.Instance.PlaySE(SoundManager.SEPath.CLICK);
                SingletonMonoBehaviour<TouchManager>.Instance.DisableTouch();
                Positive();
            }, ()=>
            {
                SingletonMonoBehaviour<TouchManager>.Instance.DisableTouch();
                SingletonMonoBehaviour<SoundManager>.Instance.PlaySE(SoundManager.SEPath.CANCEL);
                Negative();
            }, "はい", "いいえ");
    }

    private void OnConnectAppStore()
    {
        SingletonMonoBehaviour<BlackPanelManager>.Instance.progressSprite.gameObject.SetActive(true);
		            #if UNITY_ANDROID
        GoogleIAB.purchaseProduct(item.ProductId, SingletonMonoBehaviour<UserDataManager>.Instance.User.PlayerId + ":" + SingletonMonoBehaviour<DateTimeManager>.Instance.TimeStamp);
		            #endif
    }

    private void OnAppConnectError()
    {
        SingletonMonoBehaviour<TouchManager>.Instance.SetTouchEnable();
        SingletonMonoBehaviour<Common>.Instance.CurrentSceneManager.OpenSingleMessageWindow("購入キャンセル", "購入処理をキャンセルしました", ()=>
            {
                SingletonMonoBehaviour<TouchManager>.Instance.DisableTouch();
                SingletonMonoBehaviour<SoundManager>.Instance.PlaySE(SoundManager.SEPath.CLICK);
                Negative();
            }, "OK");
    }

    private void OnConnectGameServer()
    {
        string txt = EncryptPrefs.GetString("receipt", string.Empty);
        Dictionary<string, object> dictionary = Serializer.Deserialize(txt) as Dictionary<string, object>;
        GooglePurchase purchase = new GooglePurchase(dictionary);
        string sign = EncryptPrefs.GetString("signature", string.Empty);
        string purchaseData = EncryptPrefs.GetString("purchaseData", string.Empty);
        order_id = purchase.orderId;

        item = MPurchaseItems.Find((MPurchaseItems obj) => obj.IsAndroid && obj.ProductId == purchase.productId);

        SingletonMonoBehaviour<TouchManager>.Instance.WaitTouchEnable();
        SingletonMonoBehaviour<APIManager>.Instance.ActionPurchaseVerify(purchase.productId, purchase.orderId, item.Price, purchaseData, sign, (success) =>
            {
                Dictionary<string, object> dictionary2 = Serializer.Deserialize(success) as Dictionary<string, object>;
                int status = int.Parse(dictionary2["status"].ToString());
                Dictionary<string, object> contents = null;
                int err_code = 0;

                if (dictionary2.ContainsKey("contents"))
                {
                    contents = dictionary2["contents"] as Dictionary<string, object>;

                    if (contents.ContainsKey("money"))
                        money = int.Parse(contents["money"].ToString());
                }
                if (dictionary2.ContainsKey("err_code"))
                {
                    string tmp = dictionary2["err_code"].ToString();
                    if (!string.IsNullOrEmpty(tmp))
                        err_code = int.Parse(tmp);
                }
                
                if (status == 1)
                {
                    SingletonMonoBehaviour<AnalysisManager>.Instance.LogItem(purchase.orderId, item.ProductName, purchase.productId, "GT", item.Price, 1L);
                    Positive();
                }
                else
                {
                    switch ((ErrorCode)err_code)
                    {
                        case ErrorCode.PAID:
                            SingletonMonoBehaviour<AnalysisManager>.Instance.LogItem(purchase.orderId, item.ProductName, purchase.productId, "GT", item.Price, 1L);
                            Positive();
                            break;
                        case ErrorCode.RECEIPT_ERROR:
                            fsm.SendEvent("RECEIPT_ERROR");
                            break;
                        case ErrorCode.STORE_ERROR:
                            fsm.SendEvent("STORE_ERROR");
                            break;
                        default:
                            fsm.SendEvent("OTHER_ERROR");
                            break;
                    }
                }
                SingletonMonoBehaviour<TouchManager>.Instance.DisableTouch();
            }, (error) =>
            {
                SingletonMonoBehaviour<TouchManager>.Instance.DisableTouch();
                Negative();
            });
    }

    private void OnReceiptError()
    {
        SingletonMonoBehaviour<TouchManager>.Instance.WaitTouchEnable();
        SingletonMonoBehaviour<Common>.Instance.CurrentSceneManager.OpenSingleMessageWindow("レシートデータエラー", "レシートのデータが不正です\n以下のコードをメモしてお問い合わせページよりご確認ください\n\n" + order_id, ()=>
            {
                SingletonMonoBehaviour<TouchManager>.Instance.DisableTouch();
                SingletonMonoBehaviour<SoundManager>.Instance.PlaySE(SoundManager.SEPath.CLICK);
                GoNext();
            }, "OK");
    }

    private void OnStoreError()
    {
        SingletonMonoBehaviour<TouchManager>.Instance.WaitTouchEnable();
        SingletonMonoBehaviour<Common>.Instance.CurrentSceneManager.OpenSingleMessageWindow("ストア接続エラー", "ストアに接続できません\n時間を置いてから再度お試しください", ()=>
            {
                SingletonMonoBehaviour<TouchManager>.Instance.DisableTouch();
                SingletonMonoBehaviour<SoundManager>.Instance.PlaySE(SoundManager.SEPath.CLICK);
                GoNext();
            }, "OK");
    }

    private void OnOtherError()
    {
        SingletonMonoBehaviour<TouchManager>.Instance.WaitTouchEnable();
        SingletonMonoBehaviour<Common>.Instance.CurrentSceneManager.OpenSingleMessageWindow("データエラー", "予期せぬエラーが発生しました\n以下のコードをメモしてお問い合わせページよりご確認ください\n\n" + order_id, ()=>
            {
                SingletonMonoBehaviour<TouchManager>.Instance.DisableTouch();
                SingletonMonoBehaviour<SoundManager>.Instance.PlaySE(SoundManager.SEPath.CLICK);
                GoNext();
            }, "OK");
    }

    private void OnConfirmBackToReady()
    {
        SingletonMonoBehaviour<TouchManager>.Instance.SetTouchEnable();
        SingletonMonoBehaviour<Common>.Instance.CurrentSceneManager.OpenDoubleMessageWindow("購入記録中断", "アイテムの購入の記録を中断します\n購入記録を作成しないとデータに反映されません\n本当に中断しますか？", ()=>
            {
                SingletonMonoBehaviour<SoundManager>.Instance.PlaySE(SoundManager.SEPath.CLICK);
                SingletonMonoBehaviour<TouchManager>.Instance.DisableTouch();
                Positive();
            }, ()=>
            {
                SingletonMonoBehaviour<TouchManager>.Instance.DisableTouch();
                SingletonMonoBehaviour<SoundManager>.Instance.PlaySE(SoundManager.SEPath.CANCEL);
                Negative();
            }, "はい", "いいえ");
    }

    private void OnAddMoney()
    {
        SingletonMonoBehaviour<AnalysisManager>.Instance.BuyGT(item, name);
        EncryptPrefs.Set("receipt", string.Empty);
        EncryptPrefs.Set("signature", string.Empty);
        EncryptPrefs.Set("purchaseData", string.Empty);
        SingletonMonoBehaviour<Common>.Instance.CurrentSceneManager.SetCircle(97f, 402f, 5, 0.15f, 0, SoundManager.SEPath.PRESENT, true);
        SingletonMonoBehaviour<UserDataManager>.Instance.User.Money = money;
        SingletonMonoBehaviour<UserDataManager>.Instance.Save();
        SingletonMonoBehaviour<Header>.Instance.Refresh();
        GoNext();
    }

    private void OnErrorFinish()
    {
        SingletonMonoBehaviour<TouchManager>.Instance.WaitTouchEnable();
        SingletonMonoBehaviour<BlackPanelManager>.Instance.progressSprite.gameObject.SetActive(false);
        SingletonMonoBehaviour<BlackPanelManager>.Instance.Hide(CONNECT_ID);
        if (onErroredAction != null)
        {
            onErroredAction.Invoke();
            onFinishedAction = null;
            onErroredAction = null;
        }
    }

    private void OnFinish()
    {
        SingletonMonoBehaviour<TouchManager>.Instance.WaitTouchEnable();
        SingletonMonoBehaviour<BlackPanelManager>.Instance.progressSprite.gameObject.SetActive(false);
        SingletonMonoBehaviour<BlackPanelManager>.Instance.Hide(CONNECT_ID);
        if(onFinishedAction != null)
        {
            onFinishedAction.Invoke();
            onFinishedAction = null;
            onErroredAction = null;
        }

    }

    public void GoNext()
    {
        fsm.SendEvent("GO_NEXT");
    }

    public void Positive()
    {
        fsm.SendEvent("POSITIVE");
    }

    public void Negative()
    {
        fsm.SendEvent("NEGATIVE");
    }

    public void ConsumeOK()
    {
        fsm.SendEvent("CONSUME_OK");
    }

    public void ConsumeNG()
    {
        fsm.SendEvent("CONSUME_NG");
    }

    public void InitPlugin()
    {
        fsm.SendEvent("INIT_PLUGIN");
    }

    public void LoadProducts()
    {
        if (isInit)
        {
            fsm.SendEvent("LOAD_PRODUCT");
        }
    }

    public void WaitLoadProduct()
    {
        if (isInit)
        {
            fsm.SendEvent("WAIT_LOAD_PRODUCT");
        }
    }

    public void GoIdle()
    {
        fsm.SendEvent("GO_IDLE");
    }

    public void ConnectGameServer()
    {
        fsm.SendEvent("CONNECT_GAME_SERVER");
    }

    public string androidKey;
    public MyIABEventListener androidListener;
}
