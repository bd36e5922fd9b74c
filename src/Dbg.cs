/*
 * Logs messages and shows them in an error dialog. It is a single MonoBehaviour instance. When the
 * config's logErrors flag is set, Awake opens a log file named with a time stamp in a Logs folder
 * and prunes older files. Write then appends each message to that file and can echo it to the
 * Unity console. Trace shows the error dialog in every case. The dialog parts are static fields,
 * looked up by name in Awake, so OpenDialog depends on Awake having run.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

    public class Dbg : MonoBehaviour
    {
        /// <summary>
        /// These are looked up in Awake before the singleton check, so a second instance also
        /// assigns them.
        /// </summary>
        public static GameObject ErrorPanel;
        public static Text ErrorText;
        public static Button buttonOk;

        #region Members

        public string LogFile = "log.txt";
        public bool EchoToConsole = true;
        public bool AddTimeStamp = true;
        private StreamWriter OutputStream;
        private static Dbg Singleton;
        /// <summary>
        /// The log pruning in Awake is based on this count.
        /// </summary>
        static int maxNoOfLogFiles = 5;
        private string DateFormat = "yyyyMMdd_HHmmss";

        #endregion

        #region Properties

        public static Dbg Instance
        {
            get
            {

                return Singleton;
            }

        }

        #endregion

        #region Lifecycle

        void Awake()
        {
            GameObject UI = GameObject.Find("Playground_UI");
             // The lookups use fixed child names, so renaming the UI objects breaks them.
             ErrorPanel = UI.transform.Find("ErrorPanel").gameObject;
             ErrorText = ErrorPanel.transform.Find("ErrorText").GetComponent<Text>();
            var buttonPanel = ErrorPanel.transform.Find("ButtonPanel").gameObject;
             buttonOk = buttonPanel.transform.Find("ErrorOkButton").GetComponent<Button>();
            if (Singleton != null)
            {
                Debug.LogError("Multiple Dbg Singletons exist!");
                return;
            }

            Singleton = this;
            if (Config.GetConfig().logErrors)
            {
                this.OutputStream = null;
                Directory.CreateDirectory("Logs");
                // For example, the default "log.txt" becomes Logs/log_20240101_120000.txt. The
                // stamp has one-second resolution.
                string path = Path.Combine("Logs", Path.GetFileNameWithoutExtension(this.LogFile) + "_" +
                    DateTime.Now.ToString(this.DateFormat) + Path.GetExtension(this.LogFile));
                // The file is opened for appending, so a file with the same name is extended
                // rather than replaced.
                this.OutputStream = new StreamWriter(path, true);

                var files = Directory.GetFiles("Logs");
                if (files.Length > maxNoOfLogFiles)
                {
                    // Names differ only in their time stamp, so sorting descending puts the newest
                    // first. Indices from maxNoOfLogFiles - 1 onward are deleted. For example, 7
                    // files delete indices 4 to 6, leaving 4.
                    var sortedFiles = files.OrderByDescending(x => x).ToList();
                    // The relative names from GetFiles are resolved against the parent folder of
                    // Application.dataPath.
                    string dataPath = Directory.GetParent(Application.dataPath).ToString();
                    for (int i = maxNoOfLogFiles - 1; i < sortedFiles.Count; i++)
                    {
                        File.Delete(Path.GetFullPath(Path.Combine(dataPath, sortedFiles[i])));
                    }
                }
            }
        }

        void OnDestroy()
        {
            if (Config.GetConfig().logErrors && this.OutputStream != null)
            {
                this.OutputStream.Close();
                this.OutputStream = null;
            }
        }

        #endregion

        #region Private Methods

        private void Write(string Message)
        {
            if (Config.GetConfig().logErrors)
            {
                if (this.AddTimeStamp)
                {
                    DateTime now = DateTime.Now;
                    // For example, 9:05:03 produces "[9:05:03] message".
                    Message = String.Format("[{0:H:mm:ss}] {1}", now, Message);
                }

                if (this.OutputStream != null)
                {
                    this.OutputStream.WriteLine(Message);
                    // Flushing writes each line to the file right away.
                    this.OutputStream.Flush();
                }

                if (this.EchoToConsole)
                {
                    Debug.Log(Message);
                }
            }
        }

        #endregion

        public static void Trace(string Message)
        {
            if (Config.GetConfig().logErrors)
            {
                if (Instance != null)
                {
                    Instance.Write(Message);
                }
                else
                {
                    // Without an instance, the message goes only to the Unity console.
                    Debug.Log(Message);
                }
            }
            // The dialog opens whether or not logging is on.
            OpenDialog(Message);
        }

        public static void OpenDialog(string t)
        {
            ErrorText.text = "Es ist ein Fehler aufgetreten. Starten Sie bitte die Applikation neu und wenden Sie sich mit der Fehlermeldung an einen Entwickler: \n \n" + t;
            // Old listeners are removed so that repeated dialogs do not stack click handlers.
            buttonOk.onClick.RemoveAllListeners();
            buttonOk.onClick.AddListener(() =>
            {
                ErrorPanel.SetActive(false);
            });
            ErrorPanel.SetActive(true);
        }
   }
