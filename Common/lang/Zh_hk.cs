/*
 * Supplies a fixed table that maps English interface phrases to Traditional Chinese (Hong Kong)
 * display text. A caller looks up the English phrase exactly as written and gets the translated
 * string back. Some entries carry a {0} placeholder, which is meant to be filled by string
 * formatting after the lookup. The table is built once, when the class is first used, and is then
 * shared by every caller for the rest of the process. The class has no lookup helper and no
 * fallback for a missing phrase. Indexing with an absent key throws KeyNotFoundException, while
 * TryGetValue returns false.
 */
using Mode;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Common.lang
{
    /// <summary>
    /// Being static, the class has no instances, and its only state is the one dictionary. That
    /// dictionary's initializer runs during the type's static initialization, before first use. If
    /// the initializer throws, for example because two entries share a key, every later access to
    /// the class fails with TypeInitializationException, not just the one lookup.
    /// </summary>
    public static class Zh_hk
    {
        /// <summary>
        /// The dictionary uses the default string comparer, so matching is ordinal and
        /// case-sensitive. "OK" and "Ok" are therefore separate keys, even though both map to 確定. A
        /// phrase that differs in punctuation or spacing will not match, including a trailing
        /// space, the space before a period, or the embedded \r\n in the sitemap message. Keys must
        /// stay unique, because the collection initializer calls Add and a repeated key throws. The
        /// field is public and not readonly, so any code can replace the table or add and change
        /// entries, and nothing guards concurrent writes. Where a key contains {0}, its value does
        /// too, so one argument formats either text.
        /// </summary>
        public static Dictionary<String, String> Default = new Dictionary<String, String>
        {
                    {"Cancel", "取消"},
                    {"OK", "確定"},
                    {"Error", "錯誤"},
                    {"Warning", "警告"},
                    {"Information", "提示"},
                    {"Hide", "隱藏"},
                    {"Yes", "是"},
                    {"No", "否"},
                    {"None", "無"},
                    {"Ok", "確定"},
                    {"Image search result", "图片搜索结果"},
                    {"Server error", "伺服器錯誤"},
                    {"Confirm", "確認"},
                    {"Change", "變更"},
                    {"Default", "默認"},
                    {"Close", "關閉"},
                    {"Server is not responsed now", "伺服器未有回應"},
                    {"Connection fail", "連線失敗"},
                    {"Save", "儲存"},
                    {"Close without saving", "關閉時不儲存"},
                    {"Relative time", "相對時間"},
                    {"Absolute time", "絕對時間"},
                    {"Pattern not match", "格式錯誤"},
                    {"Are you sure to analysis all queued PDFs" , "確定分析一切排佇中的 PDF？"},
                    {"Are you sure to delete this file?", "確定刪除此檔案？"},
                    {"Manga", "漫畫"},
                    {"Manga Name", "漫畫標題"},
                    {"Album Name", "作品集標題"},
                    {"Chapter Name", "章節標題"},
                    {"Artist", "畫師"},
                    {"Artists", "畫師"},
                    {"Age Range", "年齡範圍"},
                    {"Channel", "頻道"},
                    {"Channels", "頻道"},
                    {"Title", "標題"},
                    {"Details", "詳情"},
                    {"Click for more info", "按此查看更多"},
                    {"Update Favorite", "更新最愛"},
                    {"Removed from Favorite", "已開除最愛"},
                    {"Added to Favorite", "已加入最愛"},
                    {"Update Like", "更新讚好"},
                    {"Removed like", "已開除讚好"},
                    {"Liked", "已讚好"},
                    {"Dislike", "踩"},
                    {"Removed dislike", "已開除踩"},
                    {"Disliked", "已踩"},
                    {"Restart application to use new settings", "重啟程式以套用新設定"},
                    {"Restart app", "重啟程式"},
                    {"Site not login", "網站未有登入"},
                    {"Change thumbnail", "更改略圖"},
                    {"Paste", "貼上"},
                    {"Chapter order", "章節順序"},
                    {"Add to bookmark", "新增至書籤"},
                    {"Remove from bookmark", "移除書籤"},
                    {"Comments", "留言"},
                    {"Comment", "留言"},
                    {"Show comments", "顯示留言"},
                    {"Hide comments", "隱藏留言"},
                    {"Post failed", "留言失敗"},
                    {"Not public artist", "非公開畫師"},
                    {"Public artist", "公開畫師"},
                    {"Report", "舉報"},
                    {"Comment with ID {0} reported.  Your report will be processed soon.", "成功舉報ID為 {0} 的留言。你的舉報會盡快處理。"},
                    {"Delete", "刪除"},
                    {"Failed to delete comment. Maybe this comment does not belongs to you.", "未能刪除留言。可能是因為這條留言不屬於你。"},
                    {"Back","返回"},
                    {"In-app Browser","內建瀏覽器"},
                    {"Report Comment","舉報留言"},
                    {"Please enter your reason about this comment.","請輸入你想舉報留言的原因。"},
                    {"Please select at least one sitemap as no-full-scan.\r\nThis can avoid scan scan flickering older albums when schedule update.","請至少選擇一個網站為不重新掃描。\r\n這可以避免定時更新時掃到過舊的項目而導致列表閃爍。"},
                    {"Filter","篩選"},
                    {"Set as avatar","設為頭像"},
                    {"Not centered","置中未完成"},
                    {"Set as avatar failed, perhaps it is due to image format not supported.","設為頭像失敗，可能是因為此圖片格式不被支援。"},
                    {"Set as cover","設為封面"},
                    {"Set as cover failed, perhaps it is due to image format not supported.","設為封面失敗，可能是因為此圖片格式不被支援。"},
                    { "Invalid Source","無效的來源" },
                    { "Raw","原始" },
                    { "Clear history","清除歷史" },
                    { "Clear history succeed.","清除歷史成功。" },
                    { "Clear search history failed.","清除搜尋歷史失敗。" },
                    { "Clear view history failed.","清除瀏覽歷史失敗。" },
                    { "Automatic","自動" },
                    { "The site does not logined.","此網站未有登入。" },
                    { "Schedule a task to update resources?","定時更新資源？" },
                    { "Schedule a task to update resources succeed.","定時更新資源成功。" },
                    { "Schedule a task to update resources failed.","定時更新資源失敗。" },
                    { "Diff", ""},
                    { "Site is not added using this feature.","網站未有使用此功能新增。" },
                    { "Going to quit now?","現在要退出嗎？" },
                    { "trial ID like xxx-1.jpg will be re-flip to xxx-001.jpg.","內容以數字結尾如 xxx-1.jpg，將會變成 xxx-001.jpg。"},
                    { "trial ID like hello-world-001.jpg will be changed to 001hello-world.jpg.","內容為英文與符號而以數字結尾如 hello-world-001.jpg ，將會變成 001hello-world.jpg。"},
                    { "trial ID like floder-001.jpg will be re-sort to file1.jpg, file2.jpg, file3.jpg...","內容以數字結尾如 file-001.jpg，將會變成 file1.jpg, file2.jpg, file3.jpg...。"},
                    { "Completely remove","完全移除" },
                    { "Can not parse \"Access-Control-Allow-Headers\"", "無法解析“Access-Control-Allow-Headers”"},
                    { "Can not parse \"Access-Control-Allow-Methods\"", "無法解析“Access-Control-Allow-Methods”"},
                    { "Can not parse \"Access-Control-Allow-Origin\"", "無法解析“Access-Control-Allow-Origin”"},
                    { "Because I can't yet retrieve files that are themselves behind an CloudFlare DDos protection .", "因為我還不能檢索自身的文件背後有一個雲耀光DDos保護。"},
                    { "This action will remove all albums and comments without possibility .","此操作將移除所有的相簿和評論，且無法復原。"},
                    { "Setup user plate for [{0}] done.", "為 [{0}] 設定使用者板面。"},
                    { "Setup user plate for {0} failed.", "為 [{0}] 設定使用者板面失敗。"},
                    { "More", "更多" },
                    { "Apply optimize table indices.", "應用最佳化表格索引。" },
                    { "Optimize table indices succeed.", "最佳化應用表格索引成功。" },
                    { "Optimize table indices failed.", "最佳化應用表格索引失敗。" },
                    { "Although [{0}] has finished analyse, it is not reached maximum accuracy value. Restart analyse?", "雖然[{0}]已完成分析，它未達到最大允許值。重新分析？"},
                    { "reached the maximum", "達到最大"}
        };
    }
}
