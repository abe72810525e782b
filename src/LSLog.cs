/*
 * Static logging front end that formats messages and hands them to callbacks the host assigns;
 * when a callback is not set, the call does nothing. Tagged logs pass only when the tag's switch
 * is on, warnings pass only when bWarningEnable is set, and errors and exceptions are never
 * filtered. InitLogTrigger sets the default switches, and ParseLogTrigger can then override them
 * and the two global flags from an XML file. All switches live in one shared static dictionary.
 */
using System;
using System.IO;
using System.Xml;
using System.Collections.Generic;

    public class LSLog
    {
        #region 开关 类型 类别 

        /// <summary>
        /// Set from the logRecord attribute by ParseLogTrigger.
        /// </summary>
        public static bool bLogRecord = false; //log加载配置
        public static bool bWarningEnable = false; // warning加载配置

        /// <summary>
        /// Per-tag switches. A tag that was never set reads as off, so before InitLogTrigger every
        /// tagged log is dropped.
        /// </summary>
        private static Dictionary<LSLogTag, bool> m_logFilterTrigger = new Dictionary<LSLogTag, bool>();
        #endregion


        #region 回调


        public static Action<object> DelegateLogCallback;


        public static Action<object> DelegateWaringCallback;


        public static Action<object> DelegateErrorCallback;


        public static Action<object, Exception> DelegateExceptionCallback;

        #endregion

        #region xml读取

        /// <summary>
        /// Only Verify and Test start on. Calling this after ParseLogTrigger would overwrite the
        /// file's settings.
        /// </summary>
        public static void InitLogTrigger()
        {
            SetLogTrigger(LSLogTag.Normal, false);
            SetLogTrigger(LSLogTag.UI, false);
            SetLogTrigger(LSLogTag.Battle, false);
            SetLogTrigger(LSLogTag.SDK, false);
            SetLogTrigger(LSLogTag.Guide, false);
            SetLogTrigger(LSLogTag.GameData, false);
            SetLogTrigger(LSLogTag.Table, false);
            SetLogTrigger(LSLogTag.ResLoad, false);
            SetLogTrigger(LSLogTag.SceneLoad, false);
            SetLogTrigger(LSLogTag.Messager, false);
            SetLogTrigger(LSLogTag.Net, false);
            SetLogTrigger(LSLogTag.Protocol, false);
            SetLogTrigger(LSLogTag.Verify, true);
            SetLogTrigger(LSLogTag.Test, true);
        }
        /// <summary>
        /// Expects a root element named LogTrigger. warning and logRecord take Convert.ToBoolean
        /// text such as True or false, while each tag's IsOn is an integer where any nonzero value
        /// means on. Tag elements missing either attribute are skipped, and tags not listed keep
        /// their current switch. Example: a tag element with name UI and IsOn 2 turns UI on.
        /// </summary>
        public static void ParseLogTrigger(string filePath)
        {
            StreamReader sr = new StreamReader(filePath);
            string strLogXml = sr.ReadToEnd();
            sr.Close();

            XmlDocument document = new XmlDocument();
            document.LoadXml(strLogXml);

            XmlNode nodeTrigger = document.SelectSingleNode("LogTrigger");
            if (null != nodeTrigger)
            {
                XmlElement xmlElementTrigger = nodeTrigger as XmlElement;

                if (xmlElementTrigger.HasAttribute("warning"))
                {
                    bWarningEnable = Convert.ToBoolean(xmlElementTrigger.GetAttribute("warning"));
                }
                if (xmlElementTrigger.HasAttribute("logRecord"))
                {
                    bLogRecord = Convert.ToBoolean(xmlElementTrigger.GetAttribute("logRecord"));
                }

                XmlNodeList listTag = nodeTrigger.SelectNodes("tag");
                for (int count = 0; count < listTag.Count; count++)
                {
                    XmlElement xmlElementTag = listTag[count] as XmlElement;
                    if (xmlElementTag.HasAttribute("name") && xmlElementTag.HasAttribute("IsOn"))
                    {
                        string tagName = xmlElementTag.GetAttribute("name");
                        string strIsOn = xmlElementTag.GetAttribute("IsOn");
                        bool isOn = (Convert.ToInt32(strIsOn) == 0 ? false : true);
                        // The name must match an LSLogTag member, case included. Otherwise
                        // Enum.Parse throws and the remaining tags are not read.
                        SetLogTrigger((LSLogTag)System.Enum.Parse(typeof(LSLogTag), tagName), isOn);
                    }
                }
            }
        }

        #endregion

        #region 几种log



        public static void Log(LSLogTag tag, object message)
        {
            if (GetLogTrigger(tag))
            {
                if (LSLog.DelegateLogCallback != null)
                {
                    LSLog.DelegateLogCallback(message);
                }
            }
        }
        /// <summary>
        /// string.Format runs only after the tag check passes, so filtered calls build no string.
        /// </summary>
        public static void LogFormat(LSLogTag tag, string format, params object[] args)
        {
            if (GetLogTrigger(tag))
            {
                if (LSLog.DelegateLogCallback != null)
                {
                    LSLog.DelegateLogCallback(string.Format(format, args));
                }
            }
        }

  
        /// <summary>
        /// Has no tag; bWarningEnable is its only gate.
        /// </summary>
        public static void LogWarning(string format, params object[] args)
        {
            if (bWarningEnable)
            {
                if (LSLog.DelegateWaringCallback != null)
                {
                    LSLog.DelegateWaringCallback(string.Format(format, args));
                }
            }
        }

   
        public static void LogError(object message)
        {
            if (LSLog.DelegateErrorCallback != null)
            {
                LSLog.DelegateErrorCallback(message);
            }
        }

    
        /// <summary>
        /// Not filtered by any switch.
        /// </summary>
        public static void LogErrorFormat(string format, params object[] args)
        {
            if (LSLog.DelegateErrorCallback != null)
            {
                LSLog.DelegateErrorCallback(string.Format(format, args));
            }
        }

        /// <summary>
        /// Wraps the text in rich-text color markup; a null message is replaced by a fixed notice.
        /// </summary>
        public static void LogErrorEmphasis(object message)
        {
            if (null == message)
                LogError("null reference!");
            else
                LogError("<color=orange>" + message + "</color>");
        }
  

        /// <summary>
        /// Passes null as the context object.
        /// </summary>
        public static void LogException(Exception ex)
        {
            if (LSLog.DelegateExceptionCallback != null)
            {
                LSLog.DelegateExceptionCallback(null,ex);
            }
        }
        public static void LogException(object obj, Exception ex)
        {
            if (LSLog.DelegateExceptionCallback != null)
            {
                LSLog.DelegateExceptionCallback(obj, ex);
            }
        }
        #endregion

        /// <summary>
        /// Filtered by tag, yet delivered through the error callback, with the tag name in brackets
        /// and both parts colour-marked.
        /// </summary>
        public static void LogFilterError(LSLogTag type, object message)
        {
            if (GetLogTrigger(type))
            {
                LogError("<color=orange>["+type.ToString()+"]</color> <color=#FFFF00>"+message+"</color>");
            }
        }
        #region 开关
        public static void SetLogTrigger(LSLogTag type, bool bOn)
        {
            if (m_logFilterTrigger.ContainsKey(type))
            {
                m_logFilterTrigger[type] = bOn;
            }
            else
            {
                m_logFilterTrigger.Add(type, bOn);
            }
        }

        public static bool GetLogTrigger(LSLogTag type)
        {
            bool bOn = false;
            // TryGetValue leaves bOn false for a tag that is missing.
            m_logFilterTrigger.TryGetValue(type, out bOn);
            return bOn;
        }
        #endregion
    }
