/*
 * Queues dialogue lines and plays them one at a time in a message window whose steps are driven by
 * the inherited state machine. Callers fill the queue through the static GetMessage builders or
 * AddMessage(s). While the machine sits in its Idle state, Update sends GO_NEXT to start playback.
 * Handlers report GO_NEXT, POSITIVE or NEGATIVE back to the machine, which picks the next step:
 * dequeue into current, type the text out, then offer one button or a pair. The typing step
 * instead advances when the typewriter finishes. The click handlers run the action stored on
 * current before moving on.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class CharacterMessageWindow : BaseMessageWindow
{
    /// <summary>
    /// Pending lines. Update starts playback only while the state machine is idle, sending at most
    /// one GO_NEXT per frame.
    /// </summary>
    public Queue<Message> messages = new Queue<Message>();
    public UISprite imgFace;
    public GameObject objSingleButton;
    public GameObject objDoubleButton;
    public GameObject objTapNext;
    /// <summary>
    /// Line being shown. It is set by OnCheckNextMessage and is null once the queue has run dry;
    /// the button handlers read its actions and labels.
    /// </summary>
    public Message current;
    public GameObject objVoice;
    public UILabel lblPositive;
    public UILabel lblNegative;
    private TypewriterEffect typewriterEffect;

    /// <summary>
    /// 待機中？
    /// </summary>
    public bool IsIdle
    {
        get
        {
            // Compares against the PlayMaker state name, so renaming that state in the FSM breaks
            // this check and stops Update from starting queued lines.
            return fsm.ActiveStateName.Equals("Idle");
        }
    }

    /// <summary>
    /// Wraps each tutorial master row of the group in a Message, in the order FindByGroupId returns
    /// them.
    /// </summary>
    public static List<Message> GetMessage(int group)
    {
        List<Message> list = new List<Message>();
        foreach(MMessageTutorial message in MMessageTutorial.FindByGroupId(group))
        {
            list.Add(new Message(message));
        }
        return list;
    }

    public static List<Message> GetMessage(int group, Action action)
    {
        List<Message> list = GetMessage(group);
        // Only the group's last line carries the action, so it runs when the player taps past the
        // final line. The group must yield at least one line, since the last index is taken.
        list[list.Count - 1].singleAction = action;
        return list;
    }

    public static List<Message> GetMessage(int group, Action positive, Action negative, string left = "はい", string right = "いいえ")
    {
        List<Message> list = GetMessage(group);
        // With isSingle off, OnCheckButtonTypeSingle sends NEGATIVE instead of POSITIVE for this
        // last line; earlier lines keep single-button behaviour.
        list[list.Count - 1].isSingle = false;
        list[list.Count - 1].leftText = left;
        list[list.Count - 1].rightText = right;
        list[list.Count - 1].positiveAction = positive;
        list[list.Count - 1].negativeAction = negative;
        return list;
    }

    #region MonoBehaviour functions

    private void Update()
    {
        // Restarts playback when lines are queued after the window has gone idle, for example
        // AddMessages on a window that already finished.
        if (IsIdle && messages.Count > 0)
        {
            GoNext();
        }
    }

    #endregion

    /// <summary>
    /// メッセージの追加
    /// </summary>
    /// <param name="message">キューに詰めるメッセージ</param>
    public void AddMessage(Message message)
    {
        messages.Enqueue(message);
    }

    /// <summary>
    /// メッセージの追加
    /// </summary>
    /// <param name="messages">キューに詰めるメッセージ</param>
    public void AddMessages(params Message[] messages)
    {
        foreach (Message message in messages)
        {
            this.messages.Enqueue(message);
        }
    }

    public void AddMessages(List<Message> messages)
    {
        // Copies to an array so the params overload enqueues in list order.
        AddMessages(messages.ToArray());
    }

    /// <summary>
    /// 次にメッセージウィンドウで表示するメッセージがある場合
    /// </summary>
    private void OnCheckNextMessage()
    {
        // Both outcomes go to the state machine: POSITIVE carries a freshly dequeued line,
        // NEGATIVE means nothing is left and current is cleared.
        if (messages.Count > 0)
        {
            current = messages.Dequeue();
            Positive();
        }
        else
        {
            current = null;
            Negative();
        }
    }

    /// <summary>
    /// 初期化
    /// </summary>
    private void OnInitMessage()
    {
        // Clears the text and hides all three button objects, so nothing from a previous line
        // shows before GO_NEXT starts the next step.
        message.text = string.Empty;
        objSingleButton.SetActive(false);
        objDoubleButton.SetActive(false);
        objTapNext.SetActive(false);
        GoNext();
    }

    /// <summary>
    /// メッセージ表示
    /// </summary>
    private void OnShowMessage()
    {
        // A fresh TypewriterEffect is added for each line. Its finish callback sends GO_NEXT, and
        // OnCheckButtonTypeSingle destroys it again.
        typewriterEffect = message.gameObject.AddComponent<TypewriterEffect>();
        typewriterEffect.onFinished.Add(new EventDelegate(GoNext));
        message.text = current.message;
        // Lines without a voice path leave any existing voice object untouched.
        if (!string.IsNullOrEmpty(current.voice))
        {
            if (objVoice != null)
            {
                Destroy(objVoice);
                objVoice = null;
            }
            SingletonMonoBehaviour<SoundManager>.Instance.PlayVoice(current.voice, objVoice);
        }
        objSingleButton.gameObject.SetActive(true);
    }

    /// <summary>
    /// 表示するボタンのタイプを確認
    /// </summary>
    private void OnCheckButtonTypeSingle()
    {
        // Removing the effect and assigning the text again leaves the full line on screen, even
        // when the typing step was cut short.
        Destroy(typewriterEffect);
        typewriterEffect = null;
        message.text = current.message;
        if (current.isSingle)
        {
            Positive();
        }
        else
        {
            Negative();
        }
    }

    private void ShowSingleButton()
    {
        objTapNext.SetActive(true);
    }

    /// <summary>
    /// シングルボタンをクリック
    /// </summary>
    private void OnClickSingleButton()
    {
        SingletonMonoBehaviour<SoundManager>.Instance.PlaySE(SoundManager.SEPath.CLICK);
        // Both are hidden before the action runs. singleAction stays null unless a GetMessage
        // overload or SetButtonAction stored one.
        objSingleButton.SetActive(false);
        objTapNext.SetActive(false);
        if (current.singleAction != null)
        {
            current.singleAction();
        }
        GoNext();
    }

    /// <summary>
    /// ダブルボタンを表示
    /// </summary>
    private void OnShowDoubleButton()
    {
        objSingleButton.SetActive(false);
        lblPositive.text = current.leftText;
        lblNegative.text = current.rightText;
        objDoubleButton.SetActive(true);
    }

    /// <summary>
    /// ポジティブボタンをクリック
    /// </summary>
    private void OnClickPositiveButton()
    {
        // Touch is disabled before the action runs; OnButtonActionFinish later re-enables it with
        // WaitTouchEnable and hides both button sets.
        SingletonMonoBehaviour<TouchManager>.Instance.DisableTouch();
        SingletonMonoBehaviour<SoundManager>.Instance.PlaySE(SoundManager.SEPath.CLICK);
        if (current.positiveAction != null)
        {
            current.positiveAction();
        }
        GoNext();
    }

    /// <summary>
    /// ネガティブボタンをクリック
    /// </summary>
    private void OnClickNegativeButton()
    {
        SingletonMonoBehaviour<TouchManager>.Instance.DisableTouch();
        SingletonMonoBehaviour<SoundManager>.Instance.PlaySE(SoundManager.SEPath.CLICK);
        if (current.negativeAction != null)
        {
            current.negativeAction();
        }
        GoNext();
    }

    /// <summary>
    /// アクションの終了処理
    /// </summary>
    private void OnButtonActionFinish()
    {
        SingletonMonoBehaviour<TouchManager>.Instance.WaitTouchEnable();
        objSingleButton.gameObject.SetActive(false);
        objDoubleButton.gameObject.SetActive(false);
        GoNext();
    }

    #region Public Functions

    /// <summary>
    /// メッセージウィンドを開く
    /// このメッセージウィンドで使用しているブラックパネルを
    /// 使用しないように設定し開く
    /// これにより別のブラックパネルから黒くすることによって
    /// より下にあるメッセージを消さずに済む。
    /// </summary>
    public override void Open()
    {
        base.Open();
        SingletonMonoBehaviour<BlackPanelManager>.Instance.isBlack = false;
    }

    /// <summary>
    /// メッセージウィンドウを閉じる
    /// </summary>
    public override void Close()
    {
        // Restores the black-panel flag that Open cleared.
        base.Close();
        SingletonMonoBehaviour<BlackPanelManager>.Instance.isBlack = true;
    }

    #endregion

    /// <summary>
    /// ステートマシンへ状態の遷移
    /// </summary>
    public void Positive()
    {
        fsm.SendEvent("POSITIVE");
    }

    /// <summary>
    /// ステートマシンへ状態の遷移
    /// </summary>
    public void Negative()
    {
        fsm.SendEvent("NEGATIVE");
    }

    /// <summary>
    /// ステートマシンへ状態の遷移
    /// </summary>
    public void GoNext()
    {
        fsm.SendEvent("GO_NEXT");
    }

    #region Class

    public class Message
    {
        public string message;
        public string voice;
        public bool isSingle;
        public string leftText;
        public string rightText;

        public Action singleAction;
        public Action positiveAction;
        public Action negativeAction;

        /// <summary>
        /// Builds a line from a tutorial row. VoiceId 0 means no voice; any other value picks a
        /// random voice entry with that VoiceId and stores its Path. Buttons default to single with
        /// the はい/いいえ labels.
        /// </summary>
        public Message(MMessageTutorial message)
        {
            this.message = message.Message;
            if (message.VoiceId == 0)
            {
                voice = string.Empty;
            }
            else
            {
		        // VOiceのChracterIDは1で固定しないといけない
                voice = MVoice.FindRandom(obj => obj.CharacterId == 1 && obj.VoiceId == message.VoiceId).Path;
            }

            isSingle = true;
            leftText = "はい";
            rightText = "いいえ";
        }

        /// <summary>
        /// Builds a line directly. The defaults match the master-row constructor, and an empty
        /// voice means none is played.
        /// </summary>
        public Message(string message, string voice = "", bool isSingle = true, string leftText = "はい", string rightText = "いいえ")
        {
            this.message = message;
            this.voice = voice;
            this.isSingle = isSingle;
            this.leftText = leftText;
            this.rightText = rightText;
        }

        /// <summary>
        /// Both overloads only store callbacks: OnClickSingleButton reads singleAction, and the two
        /// choice handlers read the positive/negative pair.
        /// </summary>
        public void SetButtonAction(Action singleAction)
        {
            this.singleAction = singleAction;
        }

        public void SetButtonAction(Action positiveAction, Action negativeAction)
        {
            this.positiveAction = positiveAction;
            this.negativeAction = negativeAction;
        }
    }

    #endregion
}
