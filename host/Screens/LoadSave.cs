/*
 * Builds a UILoadSave by hand. A Canvas holds a fading CanvasGroup, an EventDriven object and a
 * Base with load and save headers, a help block with two key guides, and five slot rows. Each slot
 * gets a button, a label, a NO DATA text, and Exist and Saving children that hold its date, play
 * time and difficulty texts, slider and icon, all gathered into a ButtonParam. A click passes the
 * slot index to Decide, and selecting a slot calls PlayCursorSe. The canvas is left inactive.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Host
{
    public static partial class GameScenes
    {
        /// <summary>UILoadSave as its prefab holds it: the auto-save slot and four save slots, each with its empty,
        /// saved (date, play time, difficulty) and saving views; a slot's button decides that slot.</summary>
        static UILoadSave BuildLoadSave(Transform parent)
        {
            var root = Prefab.Object("UILoadSave", parent);
            var loadSave = root.AddComponent<UILoadSave>();
            var canvas = Prefab.Object("Canvas", root.transform);
            var baseObj = Prefab.Object("Base", canvas.transform);
            Prefab.Set(loadSave, "m_canvas", canvas);
            Prefab.Set(loadSave, "m_canvasGroup", canvas.AddComponent<CanvasGroup>());
            Prefab.Set(loadSave, "m_fadeTime", 0.2f);
            Prefab.Set(loadSave, "m_baseObj", (RectTransform)baseObj.transform);
            Prefab.Set(loadSave, "m_eventDrivenObj", Prefab.Object("EventDriven", canvas.transform));
            Prefab.Set(loadSave, "m_headerObjLoad", Text(baseObj.transform, "HeaderLoad", "LOAD").gameObject);
            Prefab.Set(loadSave, "m_headerObjSave", Text(baseObj.transform, "HeaderSave", "SAVE").gameObject);
            // The guide texts go under the transform of the CanvasGroup held in
            // UIPartsHelpParent's m_canvasGroup, not directly under the Help object.
            var help = Prefab.Get<CanvasGroup>(Prefab.Add<UIPartsHelpParent>(Prefab.Object("Help", baseObj.transform)), "m_canvasGroup").transform;   // hidden while a confirm dialog shows
            Prefab.Set(loadSave, "m_commonWindowObjLoad", Text(help, "GuideLoad", "ENTER LOAD    DEL DELETE    ESC BACK").gameObject);
            Prefab.Set(loadSave, "m_commonWindowObjSave", Text(help, "GuideSave", "ENTER SAVE    DEL DELETE    ESC BACK").gameObject);

            // Index 0 is the auto-save slot and indexes 1 to 4 are the numbered slots. The same
            // index is passed to Decide.
            string[] labels = { "AUTO SAVE", "SLOT 1", "SLOT 2", "SLOT 3", "SLOT 4" };
            var buttons = new NsButton[labels.Length];
            var slots = new UILoadSave.ButtonParam[labels.Length];
            for (int i = 0; i < labels.Length; i++)
            {
                var obj = Prefab.Object("Slot" + i, baseObj.transform);
                // Slots stack downward 80 units apart, so slot 0 sits at y 0 and slot 4 at y -320.
                obj.transform.localPosition = new Vector3(0f, -80f * i, 0f);
                buttons[i] = obj.AddComponent<NsButton>();
                // Explicit mode with no targets set gives slots no automatic navigation from this
                // builder.
                buttons[i].navigation = new Navigation { mode = Navigation.Mode.Explicit };
                Text(obj.transform, "label", labels[i]);
                var empty = Text(obj.transform, "Empty", "NO DATA").gameObject;
                var exist = Prefab.Object("Exist", obj.transform);
                var saving = Prefab.Object("Saving", obj.transform);
                slots[i] = new UILoadSave.ButtonParam
                {
                    m_emptyObj = empty,
                    m_existObj = exist,
                    m_savingObj = saving,
                    m_savingSlider = Prefab.Object("slider", saving.transform).AddComponent<Slider>(),
                    m_savingIcon = (RectTransform)Prefab.Object("icon", saving.transform).transform,
                    m_dateText = Text(exist.transform, "date", ""),
                    m_playtimeText = Text(exist.transform, "playtime", ""),
                    m_difficultyText = Text(exist.transform, "difficulty", ""),
                };
                // Only the saving view starts hidden; the empty and saved views both stay active
                // here.
                saving.SetActive(false);
                Call(buttons[i], "onClick", loadSave, nameof(UILoadSave.Decide), InspectorCall.Arg.Int, i);
                // The trigger is added to the slot object, so selecting a slot plays the cursor
                // sound without passing an index.
                Call(obj.AddComponent<NsEventTrigger>(), "m_onSelect", loadSave, nameof(UILoadSave.PlayCursorSe));
            }
            Prefab.Set(loadSave, "m_buttons", buttons);
            Prefab.Set(loadSave, "m_buttonParams", slots);
            canvas.SetActive(false);
            return loadSave;
        }
    }
}
