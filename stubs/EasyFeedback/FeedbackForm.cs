// Stand-in for Easy Feedback (AeLa.EasyFeedback.FeedbackForm) with the game's additions (GetStatus, Set/IsSavingMovie):
// a plain form that is open or closed and keeps the files attached to it; nothing is ever sent.
using System.Collections.Generic;
using UnityEngine;

namespace AeLa.EasyFeedback
{
    public class FeedbackForm : MonoBehaviour
    {
        private bool m_open;
        private bool m_savingMovie;
        private readonly List<KeyValuePair<string, string>> m_attachments = new List<KeyValuePair<string, string>>();

        // Stand-in only: (name, path) of the attached files.
        public IReadOnlyList<KeyValuePair<string, string>> StandInAttachments { get { return m_attachments; } }

        // 0 closed, 1 open.
        public int GetStatus() { return m_open ? 1 : 0; }

        public void Show() { m_open = true; }

        public void Hide()
        {
            m_open = false;
            m_attachments.Clear();
        }

        public void SetSavingMovie(bool saving) { m_savingMovie = saving; }

        public bool IsSavingMovie() { return m_savingMovie; }

        public void AttachFile(string name, string filePath)
        {
            m_attachments.Add(new KeyValuePair<string, string>(name, filePath));
        }
    }
}
