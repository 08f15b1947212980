using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

namespace ObbeLio
{
    public static class Util
    {
        /// <summary>
        /// Pending items per queue name. A queue is dropped once its last item is reported.
        /// </summary>
        private static Dictionary<string, List<object>> queueDic = new Dictionary<string, List<object>>();

        /// <summary>
        /// Sets the items that queue name waits for, replacing any earlier set.
        /// </summary>
        public static void AddQueueType<T>(string queueName, params T[] items)
        {
            List<object> queue = new List<object>();
            for (int i = 0; i < items.Length; i++)
            {
                queue.Add(items[i]);
            }
            queueDic[queueName] = queue;
        }

        /// <summary>
        /// Reports item done. Returns true only on the report that empties the queue, which is
        /// then dropped. An item that is not pending, or an unknown queue, gives false and
        /// changes nothing. Items may be reported in any order.
        /// </summary>
        public static bool GetQueueType<T>(string queueName, T item)
        {
            List<object> queue;
            if (!queueDic.TryGetValue(queueName, out queue))
            {
                return false;
            }
            int index = queue.IndexOf(item);
            if (index < 0)
            {
                return false;
            }
            queue.RemoveAt(index);
            if (queue.Count > 0)
            {
                return false;
            }
            queueDic.Remove(queueName);
            return true;
        }

        public static bool BolListValue<T>(List<T> list)
        {
            return list != null && list.Count > 0;
        }

        /// <summary>
        /// The object at path ("a/b/c") below go, or null.
        /// </summary>
        public static GameObject Child(GameObject go, string path)
        {
            if (go == null)
            {
                return null;
            }
            return Child(go.transform, path);
        }

        public static GameObject Child(Transform tf, string path)
        {
            if (tf == null)
            {
                return null;
            }
            Transform child = tf.Find(path);
            if (child == null)
            {
                return null;
            }
            return child.gameObject;
        }

        public static T Get<T>(GameObject go, string path) where T : Component
        {
            GameObject child = Child(go, path);
            if (child == null)
            {
                return null;
            }
            return child.GetComponent<T>();
        }

        public static string DataPath
        {
            get { return Application.dataPath + "/"; }
        }

        public static string GetRuntimePlatform()
        {
            switch (Application.platform)
            {
                case RuntimePlatform.Android:
                    return "Android";
                case RuntimePlatform.IPhonePlayer:
                    return "iOS";
                default:
                    return Application.platform.ToString();
            }
        }

        /// <summary>
        /// The folder that holds AssetData/ and the app's bundles, ending in '/'.
        /// </summary>
        public static string GetRelativeAssetPath()
        {
            return DataPath + GetRuntimePlatform() + "/";
        }

        public static bool FileIsExistence(string path)
        {
            return File.Exists(path);
        }

        /// <summary>
        /// The file's text, or "" when the file is missing.
        /// </summary>
        public static string GetFileText(string path)
        {
            if (!File.Exists(path))
            {
                return string.Empty;
            }
            return File.ReadAllText(path);
        }

        /// <summary>
        /// The file's lines, or an empty list when the file is missing.
        /// </summary>
        public static List<string> GetFileTextVlaue(string path)
        {
            List<string> lines = new List<string>();
            if (File.Exists(path))
            {
                lines.AddRange(File.ReadAllLines(path));
            }
            return lines;
        }

        /// <summary>
        /// Hands back the visibility mask to apply ("0" hides the body part at that index): the
        /// first non-empty one of the first count masks, else defaultNumber. Calls back exactly
        /// once, also for an empty list.
        /// </summary>
        public static void GetConfigNmber(string defaultNumber, List<string> configList, int count, Action<string> action)
        {
            string result = defaultNumber;
            if (configList != null)
            {
                for (int i = 0; i < count && i < configList.Count; i++)
                {
                    if (!string.IsNullOrEmpty(configList[i]))
                    {
                        result = configList[i];
                        break;
                    }
                }
            }
            action(result);
        }

        /// <summary>
        /// Encodes and writes the file before returning.
        /// </summary>
        public static void SavePngTexturet(Texture2D texture, string path)
        {
            File.WriteAllBytes(path, texture.EncodeToPNG());
        }

        public static void SaveJpgTexturet(Texture2D texture, string path)
        {
            File.WriteAllBytes(path, texture.EncodeToJPG(75));
        }

        public static void Log(string message)
        {
            Debug.Log(message);
        }

        public static void LogError(string message)
        {
            Debug.LogError(message);
        }
    }
}
