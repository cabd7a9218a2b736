using System.Collections.Generic;
using UnityEngine;
using SolvoTix;
using tk2d;

namespace TELRELOR
{
    /// <summary>
    /// The messages tab: each time it opens it asks the server for the player's messages and lists
    /// them as the reply carries them, a row a message with its time and text, the new ones marked.
    /// The server counts the sent messages read.
    /// </summary>
    public class MessagesWindow : Window
    {
        [Space(10)]
        public tk2dTextMesh messageText;
        public tk2dSprite newMark;

        float rowHeight = 60;
        List<GameObject> rows = new List<GameObject>();
        TCPConnection tcp;

        public override void Awake()
        {
            base.Awake();
            Libs.Assert.IsAssigned(messageText);
            Libs.Assert.IsAssigned(newMark);

            messageText.gameObject.SetActive(false);
            newMark.gameObject.SetActive(false);
            tcp = CSingleton<TCPConnection>.Instance;
        }

        public override void OnEnable()
        {
            base.OnEnable();

            tcp.OnMessages += OnMessages;
            tcp.Hit("messages", false, "uid", gm.UserId);
        }

        public override void OnDisable()
        {
            base.OnDisable();

            tcp.OnMessages -= OnMessages;
        }

        void OnMessages(XMLResultMessages result)
        {
            foreach (GameObject row in rows)
            {
                Destroy(row);
            }
            rows.Clear();

            for (int i = 0; i < result.messages.Count; i++)
            {
                XMLResultMessage message = result.messages[i];
                tk2dTextMesh text = Instantiate(messageText, messageText.transform.parent);
                text.name = "message" + i;
                text.transform.localPosition = messageText.transform.localPosition + Vector3.down * rowHeight * i;
                text.text = message.Time.ToString("dd.MM.yyyy HH:mm") + "  " + message.GetMessage();
                text.gameObject.SetActive(true);
                if (message.New)
                {
                    tk2dSprite mark = Instantiate(newMark, text.transform);
                    mark.name = "newMark";
                    mark.gameObject.SetActive(true);
                }
                rows.Add(text.gameObject);
            }
        }
    }
}
