using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using UnityEngine.Events;

namespace Elnovex
{

    // This class provides convenient access to showing custom popup messages within your game

    public class PopupManager : ElnovexSingleton<PopupManager>
    {

        /// <summary>
        /// Both popup panels share the callback fields below. Opening a context popup replaces the
        /// callback of any main popup that is still open.
        /// </summary>
        [Tooltip("The popup panel GameObject that will be activated when popups are shown")]
        public GameObject popupPanel;
        [Tooltip("The RectTransform in the popup panel that buttons will be parented to when they are instantiated")]
        public RectTransform popupButtonParent;
        [Tooltip("The prefab that will be instantiated when buttons are added to the popup panel")]
        public GameObject popupButtonPrefab;
        [Tooltip("The Text component that holds the main text of the popup panel")]
        public Text textWidget;
        [Tooltip("The InputField component that will be used for input popups")]
        public InputField inputWidget;
        [Tooltip("A highlight text color that can be universally adjusted across all popup text. Highlight your text by using the <color=highlight> tag")]
        public Color textHighlightColor;

        [Tooltip("The context popup panel GameObject that will be activated when context popups are shown")]
        public GameObject contextPopupPanel;
        [Tooltip("The RectTransform in the context popup panel that buttons will be parented to when they are instantiated")]
        public RectTransform contextButtonParent;
        [Tooltip("The prefab that will be instantiated when buttons are added to the context popup panel")]
        public GameObject contextButtonPrefab;

        /// <summary>
        /// Hash of the "open" Animator bool, computed once in Awake and reused by every SetBool and
        /// GetBool. DeactivateAfterTransition also reads it to notice that a panel was reopened.
        /// </summary>
        protected int openParamID;
        protected RectTransform contextPopupAnchor;
        /// <summary>
        /// After PreparePopup at most one of these two is non-null. ButtonPressed checks the input
        /// callback first.
        /// </summary>
        protected UnityAction<int> callbackMethod;
        protected UnityAction<string,int> inputCallbackMethod;


        protected override void Awake()
        {

            base.Awake();

            // Cache the ID of the open parameter
            openParamID = Animator.StringToHash("open");

            // Cache the context popup panel's panel element
            contextPopupAnchor = contextPopupPanel.transform.GetChild(0) as RectTransform;
        }

        // Shows the most basic popup message
        public void ShowPopup(string text)
        {
            ShowPopup(text, null);
        }

        // Shows a popup message with a callback when the button is clicked
        public void ShowPopup(string text, UnityAction<int> callbackMethod)
        {
            ShowPopup(text, "OK", callbackMethod);
        }

        // Shows a popup message with a customizable button
        public void ShowPopup(string text, string buttonText, UnityAction<int> callbackMethod)
        {

            PreparePopup(text, callbackMethod);
            AddButton(0, buttonText);
        }

        // Shows a popup messages with 2 customizable buttons
        public void ShowPopup(string text, string button1Text, string button2Text, UnityAction<int> callbackMethod)
        {

            PreparePopup(text, callbackMethod);
            AddButton(0, button1Text);
            AddButton(1, button2Text);
        }

        // Shows a popup message with 3 customizable buttons
        public void ShowPopup(string text, string button1Text, string button2Text, string button3Text, UnityAction<int> callbackMethod)
        {

            PreparePopup(text, callbackMethod);
            AddButton(0, button1Text);
            AddButton(1, button2Text);
            AddButton(2, button3Text);
        }


        /// <summary>
        /// No button is added and the button row stays hidden, so only code calling HidePopup can
        /// close this popup.
        /// </summary>
        public void ShowLoadingScreen(string loadingText)
        {

            PreparePopup(loadingText, null);
        }


        // Shows a user input popup message with 1 customizable button
        public void ShowInputPopup(string mainText, string placeholderPrompt, string defaultInputText, string buttonText, UnityAction<string, int> callbackMethod)
        {

            PreparePopup(mainText, callbackMethod);
            AddButton(0, buttonText);
            // PreparePopup hides the input field on every call, so it has to be re-enabled after
            // that call.
            inputWidget.gameObject.SetActive(true);
            inputWidget.text = defaultInputText;
            // The placeholder must carry a Text component, or this line throws a
            // NullReferenceException.
            inputWidget.placeholder.GetComponent<Text>().text = placeholderPrompt;

        }

        // Shows a user input popup message with 2 customizable button
        public void ShowInputPopup2(string mainText, string placeholderPrompt, string defaultInputText, string buttonText1, string buttonText2, UnityAction<string, int> callbackMethod)
        {

            PreparePopup(mainText, callbackMethod);
            AddButton(0, buttonText1);
            AddButton(1, buttonText2);
            inputWidget.gameObject.SetActive(true);
            inputWidget.text = defaultInputText;
            inputWidget.placeholder.GetComponent<Text>().text = placeholderPrompt;

        }

        // Hides the popup
        public void HidePopup()
        {

            // Destroy all old buttons
            foreach (RectTransform t in popupButtonParent)
            {
                // Destroy takes effect at the end of the frame, so calling it while iterating the
                // children does not change the iteration.
                Destroy(t.gameObject);
            }

            ClosePanel(popupPanel);
        }


        // Shows a popup at the position of the specified RectTransform, with one or more customizable buttons based on array length
        // Buttons created sequentially left to right and return index accordingly
        public void ShowContextPopup(RectTransform rt, Sprite[] buttonSprites, UnityAction<int> callbackMethod)
        {

            // Destroy all old buttons
            foreach (RectTransform t in contextButtonParent)
            {
                Destroy(t.gameObject);
            }

            // Create buttons to match array length
            for (int i = 0; i < buttonSprites.Length; i++) AddContextButton(i, buttonSprites[i]);

            // Copies the world position, so the anchor lands on rt even when the two have
            // different parents.
            contextPopupAnchor.position = rt.position;
            OpenPanel(contextPopupPanel);

            // Clearing the input callback makes ButtonPressed use this context callback instead of
            // a stale input callback.
            inputCallbackMethod = null;
            this.callbackMethod = callbackMethod;
        }

        // Hides the context popup
        public void HideContextPopup()
        {

            // Destroy all old buttons
            foreach (RectTransform t in contextButtonParent)
            {
                Destroy(t.gameObject);
            }

            ClosePanel(contextPopupPanel);
        }


        /// <summary>
        /// Takes a Delegate so both callback shapes share one setup. Null or any other delegate
        /// type leaves both callbacks null.
        /// </summary>
        protected void PreparePopup(string text, System.Delegate callbackMethod)
        {

            // Destroy all old buttons
            foreach (RectTransform t in popupButtonParent)
            {
                Destroy(t.gameObject);
            }

            // Hidden until AddButton adds the first button, so a popup with no buttons shows no
            // empty row.
            popupButtonParent.gameObject.SetActive(false);
            inputWidget.gameObject.SetActive(false);

            // Only the opening tag is rewritten, and the caller writes the closing tag. With a
            // highlight of (1, 0.5, 0), "<color=highlight>" becomes "<color=#FF8000>". A null text
            // throws.
            textWidget.text = text.Replace("<color=highlight>", ColorToRichTextTag(textHighlightColor));
            OpenPanel(popupPanel);

            // Both callbacks are reset so a previous popup's callback never fires for this one.
            this.callbackMethod = null;
            inputCallbackMethod = null;

            if (callbackMethod is UnityAction<int>)
            {
                this.callbackMethod = callbackMethod as UnityAction<int>;
            }
            else if (callbackMethod is UnityAction<string,int>)
            {
                inputCallbackMethod = callbackMethod as UnityAction<string,int>;
            }
        }


        // Converts a Color object into a string that can be put into a Unity rich text color tag
        protected string ColorToRichTextTag(Color c)
        {

            // Channels in the range 0..1 are scaled to 0..255 and rounded, and alpha is dropped.
            // For example 0.5 gives 128, written as "80".
            int colR = Mathf.RoundToInt(255f * c.r);
            int colG = Mathf.RoundToInt(255f * c.g);
            int colB = Mathf.RoundToInt(255f * c.b);

            return "<color=#" + colR.ToString("X2") + colG.ToString("X2") + colB.ToString("X2") + ">";
        }

        // Adds a new button to the popup panel
        protected void AddButton(int buttonIndex, string buttonText)
        {

            if (!this.popupButtonParent.gameObject.activeSelf)
            {
                popupButtonParent.gameObject.SetActive(true);
            }


            // Instantiate a button from the button prefab and place it in the popup panel
            GameObject newButton = Instantiate(popupButtonPrefab);
            // Passing false keeps the prefab's local layout instead of keeping its world position.
            newButton.transform.SetParent(popupButtonParent, false);
            newButton.GetComponentInChildren<Text>().text = buttonText;

            // Set the button's OnClick method
            newButton.GetComponent<Button>().onClick.AddListener(() => ButtonPressed(buttonIndex));
        }

        // Adds a new button to the context popup panel
        protected void AddContextButton(int buttonIndex, Sprite buttonSprite)
        {

            // Instantiate a button from the button prefab and place it in the popup panel
            GameObject newButton = Instantiate(contextButtonPrefab);
            newButton.transform.SetParent(contextButtonParent, false);
            // The prefab must have a child named "ButtonSprite" that holds an Image.
            newButton.transform.Find("ButtonSprite").GetComponent<Image>().sprite = buttonSprite;

            // Set the button's OnClick method
            newButton.GetComponent<Button>().onClick.AddListener(() => ContextButtonPressed(buttonIndex));
        }



        // Activates a panel and triggers it to open
        protected void OpenPanel(GameObject panel)
        {
            
            Animator anim = panel.GetComponent<Animator>();

            // The panel is activated before SetBool so that the Animator is running when the
            // parameter is set.
            panel.SetActive(true);

            if (anim != null)
            {
                anim.SetBool(openParamID, true);
            }
        }

        // Closes a panel
        protected void ClosePanel(GameObject panel)
        {

            // If not active, return
            if (!panel.activeSelf)
            {
                // An inactive panel returns here, so no close coroutine starts for a panel that is
                // already closed.
                return;
            }

            Animator anim = panel.GetComponent<Animator>();

            if (anim != null)
            {

                // Start the close animation
                anim.SetBool(openParamID, false);

                // The panel stays active while its close animation plays. The coroutine
                // deactivates it afterwards.
                StartCoroutine(DeactivateAfterTransition(anim));
            }
            else
            {
                panel.SetActive(false);
            }
        }

        // Used to deactivate a panel after its close transition is complete
        protected IEnumerator DeactivateAfterTransition(Animator panelAnimator)
        {

            bool closedStateReached = false;
            bool wantToClose = true;

            // Polls once per frame. The loop ends when the "Closed" state is reached outside a
            // transition, or when "open" becomes true again.
            while (!closedStateReached && wantToClose)
            {

                if (!panelAnimator.IsInTransition(0))
                {
                    // Needs a layer-0 state named "Closed". Without one, the loop runs until the
                    // panel is reopened.
                    closedStateReached = panelAnimator.GetCurrentAnimatorStateInfo(0).IsName("Closed");
                }

                wantToClose = !panelAnimator.GetBool(openParamID);

                yield return null;
            }

            // If the panel was reopened during the close animation, it stays active.
            if (wantToClose)
            {
                panelAnimator.gameObject.SetActive(false);
            }
        }


        // Called when a popup panel button is pressed. All popup panel buttons do this regardless of if they have a callback set
        public void ButtonPressed(int buttonIndex)
        {

            // Hiding comes before the callback so the callback can open a new popup. That popup
            // sets "open" back to true, so the pending close leaves the panel active.
            this.HidePopup();

            if (inputCallbackMethod != null)
            {
                // The text is read after HidePopup, which does not clear the input field.
                inputCallbackMethod(inputWidget.text, buttonIndex);
            }
            else if (callbackMethod != null)
            {
                callbackMethod(buttonIndex);
            }
        }

        // Called when a context popup panel button is pressed
        public void ContextButtonPressed(int buttonIndex)
        {

            this.HideContextPopup();

            if (callbackMethod != null)
            {
                callbackMethod(buttonIndex);
            }
        }
    }
}
