/*
 * Looks up display strings by id in the resources named after StringManager, for the current UI
 * culture.
 */
using System;
using System.Resources;

namespace FAFWUpdateTool
{
    // 画面に表示する文言を StringManager.resx から取得する。
    // 文言は現在の UI カルチャで読むので、Program が選んだ言語のサテライト(ja\FAFWUpdateTool.resources.dll など)があればそれを使う。
    static class StringManager
    {
        private static ResourceManager m_resource = new ResourceManager(typeof(StringManager));

        public static string GetMessage(string id)
        {
            // ResourceManager.GetString returns null for an unknown id.
            return m_resource.GetString(id);
        }
    }
}
