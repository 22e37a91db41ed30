/*
 * On Awake, pins the input widget just under the top of its anchor target with a 5-unit margin,
 * keeping its height. The chat text fills the space below it, and newest messages appear at the
 * top.
 */
using UnityEngine;

namespace UnityClient.GUI_Scripts.Chat
{
    public class CorrectMobileChatAnchors : MonoBehaviour 
    {
        public UIWidget InputWidget;
        public UIWidget ChatTextWidget;

        public void Awake()
        {
            var height = InputWidget.height;
            InputWidget.topAnchor.Set(1, -5);
            InputWidget.bottomAnchor.Set(1, -height - 5);

            ChatTextWidget.topAnchor.Set(1, -height - 10);
            ChatTextWidget.bottomAnchor.Set(0, 0);

            var labelChat = ChatTextWidget.GetComponent<LabelChat>();
            labelChat.TextDirection = LabelChat.ChatDirection.NewAtTop;
        }
    }
}
