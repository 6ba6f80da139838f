/*
 * Shows one album photo with optional fan and report buttons. Awake wires each control to a
 * handler by method name, and OnEnable reads the photo from the scene args, picks which buttons to
 * show, fills the photo view and sets up the header. The fan and report handlers call the API,
 * update the user's FanPhotoId, ReportIds or GachaPoint, and save. Tapping the photo or the header
 * back button hands this scene back to AlbumSceneManager.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using p31.Serializer;

public class AlbumPhotoScene : BaseSceneObject
{
    public UIPhoto uiPhoto;
    public CommonButton fanButton;
    public CommonButton outButton;
    public TPhoto photo;

    void Awake()
    {
        // Handlers are bound by string name, so renaming a handler method breaks the binding
        // without a compile error.
        uiPhoto.SetMessage(this.gameObject, "OnClickUIPhoto");
        fanButton.SetMessage(this.gameObject, "OnClickFanButton");
        outButton.SetMessage(this.gameObject, "OnClickOutButton");
    }

    void Start()
    {
        uiPhoto.Depth = 0;
    }

    protected override void OnEnable()
    {
        base.OnEnable();
        // Args must hold a TPhoto under "photo"; otherwise the lookup or cast throws.
        photo = (TPhoto)args["photo"];

        // Only the presence of "is_other" counts, not its value, and the user must have fewer than
        // 10 fan photos; at 10 or more, both buttons stay hidden.
        if (args.ContainsKey("is_other") && SingletonMonoBehaviour<UserDataManager>.Instance.User.FanPhotoId.Count < 10)
        {
            fanButton.gameObject.SetActive(!SingletonMonoBehaviour<UserDataManager>.Instance.User.FanPhotoId.Contains(photo.Id));
            // Reporting is offered only on iPhone, and only for photos this user has not already
            // reported.
            if (Application.platform == RuntimePlatform.IPhonePlayer)
                outButton.gameObject.SetActive(!SingletonMonoBehaviour<UserDataManager>.Instance.ReportIds.Contains(photo.Id));
            else
                outButton.gameObject.SetActive(false);
        }
        else
        {
            fanButton.gameObject.SetActive(false);
            outButton.gameObject.SetActive(false);
        }

        uiPhoto.SetInfo((TPhoto)args["photo"], false);
        SingletonMonoBehaviour<TouchManager>.Instance.WaitTouchEnable();

        SingletonMonoBehaviour<Header>.Instance.IsBackEnable = true;
        SingletonMonoBehaviour<Header>.Instance.SetHeader(Header.HeaderText.ALBUM);
        SingletonMonoBehaviour<Header>.Instance.IsNormal = false;
        SingletonMonoBehaviour<Header>.Instance.Refresh();
    }

    public void Release()
    {
        // Drops the background texture, model and photo texture, then forces a collection so their
        // memory can be reclaimed.
        uiPhoto.background.mainTexture = null;
        uiPhoto.model.Release();
        uiPhoto.photo.RemoveTexture();
        System.GC.Collect();
    }

    // ボタンイベント---
    void OnClickUIPhoto()
    {
        Dictionary<string, object> args = new Dictionary<string, object>();
        // The scene is passed under "photo_scene" so AlbumSceneManager.Return receives this
        // instance.
        args["photo_scene"] = this;
        AlbumSceneManager.Instance.Return(args);
    }

    // ボタンイベント---
    void OnClickFanButton()
    {
        SingletonMonoBehaviour<APIManager>.Instance.ActionPublicLike(photo.Id, (success) =>
        {
            var dic = Serializer.Deserialize(success) as Dictionary<string, object>;
            var status = int.Parse(dic["status"].ToString());

            // Status 0 is taken as the daily limit of 10 ratings; nothing is recorded or changed.
            if (status == 0)
            {
                //各画面共通ウィンドウ（エラー用 OKボタンのみ）
                SingletonMonoBehaviour<Common>.Instance.CurrentSceneManager.OpenSingleMessageWindow
                ("認証エラー", "一日に評価できる回数は10回までです", () =>
                    {
                        SoundManager.Instance.PlaySE(SoundManager.SEPath.CLICK);
                    }, "OK");
                return;
            }

            SingletonMonoBehaviour<UserDataManager>.Instance.User.FanPhotoId.Add(photo.Id);

            var contents = dic["contents"] as Dictionary<string, object>;
            var value = int.Parse(contents["gacha_point"].ToString());
            // The bonus is worked out before the stored points are overwritten: a server total of
            // 150 against a local 120 logs and shows +30.
            var diff = value - SingletonMonoBehaviour<UserDataManager>.Instance.User.GachaPoint;
            SingletonMonoBehaviour<AnalysisManager>.Instance.PhotoLog("写真評価", photo);
            SingletonMonoBehaviour<AnalysisManager>.Instance.GetGachaPoint(AnalysisManager.StringAction.FUN, diff);
            SingletonMonoBehaviour<UserDataManager>.Instance.User.GachaPoint = value;
            SingletonMonoBehaviour<UserDataManager>.Instance.Save();
            //各画面共通ウィンドウ（エラー用 OKボタンのみ）
            SingletonMonoBehaviour<Common>.Instance.CurrentSceneManager.OpenSingleMessageWindow
            ("評価完了", string.Format("ファンになりました\n\nボーナス\u3000ガチャポイント +{0}", diff), () =>
                {
                    SoundManager.Instance.PlaySE(SoundManager.SEPath.CLICK);
                }, "OK");
            // Hiding the button stops the same photo from being fanned twice; the empty error
            // callback leaves the state unchanged and shows no message.
            fanButton.gameObject.SetActive(false);
        }, (error) =>
        {

        });
    }

    void OnClickOutButton()
    {
        //各画面共通ウィンドウ（確認用 はい・いいえのダブルボタン）
        SingletonMonoBehaviour<Common>.Instance.CurrentSceneManager.OpenDoubleMessageWindow
        ("不適切なコンテンツ", "この投稿写真を\n不適切なコンテンツとして\n運営へ報告します\n\nよろしいですか？",
            () => 
            {
                // The report is sent only after "はい"; "いいえ" does nothing.
                SingletonMonoBehaviour<APIManager>.Instance.ActionPublicReport(photo.Id,
                (success) =>
                {
                    // Recording the id keeps the report button hidden when this scene is enabled
                    // again.
                    SingletonMonoBehaviour<UserDataManager>.Instance.ReportIds.Add(photo.Id);
                    SingletonMonoBehaviour<UserDataManager>.Instance.Save();
                    outButton.gameObject.SetActive(false);

                    //各画面共通ウィンドウ（エラー用 OKボタンのみ）
                    SingletonMonoBehaviour<Common>.Instance.CurrentSceneManager.OpenSingleMessageWindow
                    ("報告完了", "報告ありがとうございます\n\n詳細を調査の上\n対応させていただきます", () =>
                        {
                            SoundManager.Instance.PlaySE(SoundManager.SEPath.CLICK);
                        }, "OK");
                }, (error) =>
                {

                });
            }, () =>
            {

            }, "はい", "いいえ");
    }

    /// <summary>
    /// ヘッダーの戻るボタンが押されたときの処理
    /// </summary>
    public override void OnClickHeaderBackButton()
    {
        // The header back button behaves the same as tapping the photo.
        OnClickUIPhoto();
    }
}
