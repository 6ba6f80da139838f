/*
 * Queues dialogue messages and shows them one at a time, driven by a PlayMaker state machine on
 * the same object. GoNext, Positive and Negative send the GO_NEXT, POSITIVE and NEGATIVE events to
 * that machine. The private On* methods are never called from this class, so they are reached from
 * outside it. AddMessage only starts the machine when it is in "Idle". OnCheckWait dequeues a
 * message, poses the optional UIModel, starts any voice and picks a branch. OnSetTypeWriter types
 * the text, OnWaitVoice holds until the voice object is gone, and OnCheckNextMessage loops or
 * stops. Once the machine is in "Finish", Update destroys the window.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System.Linq;

public class UIMessageWindow : MonoBehaviour
{
    private PlayMakerFSM fsm;
    public UILabel lblName;
    public UILabel lblValue;
    public UIWidget widget;
    public TweenAlpha tweenAlpha;
    private TypewriterEffect effect;
    /// <summary>
    /// Pending messages in arrival order. The field shares its name with AddMessage's parameter, so
    /// it is written as this.message there.
    /// </summary>
    private Queue<Message> message = new Queue<Message>();
    public Message current;
    public UIModel Model { get; set; }
    private bool isVoice;
    public GameObject objVoice;

    /// <summary>
    /// The state checks compare the machine's active state name by exact string, so these names
    /// must match the states defined on the PlayMakerFSM.
    /// </summary>
    public bool IsIdle { get { return fsm.ActiveStateName.Equals("Idle"); } }

    public bool IsFinished { get { return fsm.ActiveStateName.Equals("Finish"); } }

    public bool IsWait { get { return fsm.ActiveStateName.Equals("SetTypeWriter"); } }

    /// <summary>
    /// True in every state except Idle and Finish, including the typing and voice-waiting states.
    /// </summary>
    public bool IsShow { get { return !IsIdle && !IsFinished; } }

    public bool IsEmpty { get { return (message.Count < 1); } }

    public bool IsWaitVoice { get { return fsm.ActiveStateName.Equals("WaitVoice"); } }

    void Awake()
    {
        fsm = GetComponent<PlayMakerFSM>();
    }

    /// <summary>
    /// Reaching Finish destroys the whole GameObject, so a window is used for one run of messages
    /// and is not reset.
    /// </summary>
    void Update()
    {
        if (IsFinished)
        {
            Destroy(gameObject);
        }
    }

    public void AddMessage(Message message)
    {
        this.message.Enqueue(message);
        
        // GO_NEXT is only sent from Idle. A message added while another is showing waits in the
        // queue until OnCheckNextMessage finds it.
        if (IsIdle)
        {
            GoNext();
        }
    }

    public void OnClickMessageWindow()
    {
        if (IsWait)
        {
            GoNext();
        }
    }

    private void OnCheckWait()
    {
        // Queue.Dequeue throws InvalidOperationException on an empty queue, so this step must only
        // run after a message was queued, as AddMessage and the POSITIVE branch of
        // OnCheckNextMessage arrange.
        current = message.Dequeue();

        if (Model != null)
        {
            // A parts id of 0 keeps the model's current parts. Only the present and training
            // constructors set a non-zero id.
            if (current.parts > 0)
            {
                Model.parts = MParts.Find(obj => obj.Id == current.parts);
            }

            Model.EyeParam = current.eye;
            // UIModel shows the eye layer only when both EyeParam and EyeAnim are above 0, so a
            // hidden frame 0 is raised to 1 whenever an eye is requested.
            if (current.eye > 0 && Model.EyeAnim < 1)
            {
                Model.EyeAnim = 1;
            }

            Model.MouthParam = current.mouth;

            if (current.mouth > 0 && Model.MouthAnim < 1)
            {
                Model.MouthAnim = 1;
            }

            // Starts the mouth flapping with 0.15 s on each frame; OnShowAllMessage or OnWaitVoice
            // stops it again.
            Model.SetMouthAnimation(true, 0.15f, 0.15f);

            Model.CheekParam = current.cheeks;
        }

        // A voice plays only when both the voice id and the character id are non-zero; isVoice
        // records the choice for OnShowAllMessage and OnWaitVoice.
        if (current.voice != 0 && current.characterId != 0)
        {
            isVoice = true;
            SoundManager.Instance.PlayVoice(current.characterId, current.voice, objVoice);
        }
        else
        {
            isVoice = false;
            // Clearing objVoice makes OnWaitVoice's wait loop end at once, and lets
            // OnShowAllMessage stop the mouth.
            objVoice = null;
        }

        bool check = false;

        // Empty text, or text containing the "<hide>" tag, hides the window through its alpha and
        // always takes the NEGATIVE branch.
        if (string.IsNullOrEmpty(current.message) || current.message.Contains("<hide>"))
        {
            check = true;
            widget.alpha = 0.0f;
        }
        else
        {
            check = false;
            widget.alpha = 1.0f;
        }

        // POSITIVE is taken only for a visible message marked isWait. For example, isWait true
        // with an empty message still goes NEGATIVE.
        if (current.isWait && !check)
        {
            Positive();
        }
        else
        {
            Negative();
        }
    }

    /// <summary>
    /// Each message gets a fresh TypewriterEffect, and any old one is destroyed first so only one
    /// is on the label. Its onFinished sends the same GO_NEXT that a click sends in the
    /// SetTypeWriter state.
    /// </summary>
    private void OnSetTypeWriter()
    {
        if (effect != null)
        {
            Destroy(effect);
        }

        lblValue.text = current.message;
        effect = lblValue.gameObject.AddComponent<TypewriterEffect>();
        effect.onFinished.Add(new EventDelegate(GoNext));
    }

    private void OnShowAllMessage()
    {
        if (effect != null)
        {
            Destroy(effect);
            effect = null;
        }

        // Without a voice, the mouth stops here on frame 1. With a voice, it keeps moving until
        // OnWaitVoice ends.
        if (Model != null && objVoice == null && !isVoice)
        {
            Model.SetMouthAnimation(false);
            Model.MouthAnim = 1;
        }

        lblValue.text = current.message;
    }

    /// <summary>
    /// Coroutine. With no voice it waits 1 s. With a voice it waits 0.5 s, finds the
    /// "_voice_effect" object, then polls every frame until that object is destroyed (Unity's null
    /// check treats destroyed objects as null). It then stops the mouth and sends GO_NEXT.
    /// </summary>
    private IEnumerator OnWaitVoice()
    {
        if (isVoice == false)
        {
            yield return new WaitForSeconds(1.0f);
        }

        if (isVoice == true)
        {
            yield return new WaitForSeconds(0.5f);
            // GameObject.Find returns null if no active object has this name, and then the wait
            // loop below ends immediately.
            objVoice = GameObject.Find("_voice_effect");
        }

        while (objVoice != null)
        {
            yield return null;
        }

        if (Model != null)
        {
            Model.SetMouthAnimation(false);
            Model.MouthAnim = 1;
        }

        GoNext();
    }

    /// <summary>
    /// Loops back for another message while the queue holds one (POSITIVE), otherwise NEGATIVE.
    /// </summary>
    private void OnCheckNextMessage()
    {
        if (IsEmpty)
        {
            Negative();
        }
        else
        {
            Positive();
        }
    }

    private void GoNext()
    {
        fsm.SendEvent("GO_NEXT");
    }

    private void Positive()
    {
        fsm.SendEvent("POSITIVE");
    }

    private void Negative()
    {
        fsm.SendEvent("NEGATIVE");
    }

    /// <summary>
    /// Plain data for one line of dialogue. Each constructor copies text, character, expression
    /// values, voice id and the wait flag from a master-data row.
    /// </summary>
    public class Message
    {
        public string message;
        public int characterId;
        public int parts;
        public int cheeks;
        public int eye;
        public int mouth;
        public int voice;
        public bool isWait;

        public Message()
        {
            // The default message uses character 1 with empty text and no voice, so OnCheckWait
            // hides it and sends NEGATIVE.
            this.characterId = 1;
            this.parts = 0;
            this.message = string.Empty;
            this.cheeks = 0;
            this.eye = 0;
            this.mouth = 0;
            this.voice = 0;
            this.isWait = false;
        }

        /// <summary>
        /// The critical, cut and dkdk rows carry no parts id, so parts stays 0 and the model keeps
        /// its current parts.
        /// </summary>
        public Message(MMessageCritical data, bool isWait)
        {
            this.characterId = data.Critical.Cut.CharacterId;
            this.parts = 0;
            this.message = data.Message;
            this.cheeks = data.Cheeks;
            this.eye = data.Eye;
            this.mouth = data.Mouth;
            this.voice = data.VoiceId;
            this.isWait = isWait;
        }

        public Message(MMessageCut data, bool isWait)
        {
            this.characterId = data.Cut.CharacterId;
            this.parts = 0;
            this.message = data.Message;
            this.cheeks = data.Cheeks;
            this.eye = data.Eye;
            this.mouth = data.Mouth;
            this.voice = data.VoiceId;
            this.isWait = isWait;
        }

        public Message(MMessageDkdk data, bool isWait)
        {
            this.characterId = data.Cut.CharacterId;
            this.parts = 0;
            this.message = data.Message;
            this.cheeks = data.Cheeks;
            this.eye = data.Eye;
            this.mouth = data.Mouth;
            this.voice = data.VoiceId;
            this.isWait = isWait;
        }

        public Message(MMessagePresent data, bool isWait)
        {
            this.characterId = data.Present.CharacterId;
            this.parts = data.PartsId;
            this.message = data.Message;
            this.cheeks = data.Cheeks;
            this.eye = data.Eye;
            this.mouth = data.Mouth;
            this.voice = data.VoiceId;
            this.isWait = isWait;
        }

        public Message(MMessageTraining data, bool isWait)
        {
            this.characterId = data.CharacterId;
            this.parts = data.PartsId;
            this.message = data.Message;
            this.cheeks = data.Cheeks;
            this.eye = data.Eye;
            this.mouth = data.Mouth;
            this.voice = data.VoiceId;
            this.isWait = isWait;
        }
    }
}
