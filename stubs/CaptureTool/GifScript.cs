// Stand-in for TRS Capture Tool's GIF recorder (TRS.CaptureTool.GifScript): plain recorder state; no frames are
// captured and Save writes no file (it only sets lastSaveFilePath under Application.persistentDataPath).
using UnityEngine;

namespace TRS.CaptureTool
{
    public class GifScript : MonoBehaviour
    {
        public enum RecorderState { NONE, Recording, Paused }

        public RecorderState recorderState = RecorderState.NONE;
        public bool processing;
        public bool creatingColorModel;
        public bool saving;
        public string lastSaveFilePath = "";

        private int m_saveCount;

        // Frames are ready to save once a recording has been paused.
        public bool asyncRawFrameDataReady { get { return recorderState == RecorderState.Paused; } }

        public void Record() { recorderState = RecorderState.Recording; }

        public void Pause()
        {
            if (recorderState == RecorderState.Recording) recorderState = RecorderState.Paused;
        }

        public void Save()
        {
            m_saveCount++;
            lastSaveFilePath = System.IO.Path.Combine(Application.persistentDataPath, "gif_" + m_saveCount + ".gif");
        }
    }
}
