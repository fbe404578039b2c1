using UnityEngine;

/// <summary>
/// Asks the player to pick one of several choices, or to cancel; the callback gets the chosen
/// index, or -1.
/// </summary>
public class PromptChoiceInputHandler : CardInputHandler {
  string mTitle;
  string[] mChoices;
  object mData;
  PromptCallback mCallback;

  public PromptChoiceInputHandler(AppUi aui, string title, string[] choices, object data, PromptCallback callback) : base(aui) {
    mTitle = title;
    mChoices = choices;
    mData = data;
    mCallback = callback;
  }

  void Choose(int result) {
    ui.PopInputHandler();
    mCallback(mData, result);
  }

  public override void OnGui() {
    GUILayout.BeginArea(GuiSetup.CenterRect(400, 300));
    GUILayout.BeginVertical("box");
    GUILayout.Label(mTitle);
    for (int i = 0; i < mChoices.Length; i++) {
      if (GUILayout.Button(mChoices[i])) {
        Choose(i);
        return;
      }
    }
    if (GUILayout.Button("Cancel"))
      Choose(-1);
    GUILayout.EndVertical();
    GUILayout.EndArea();
  }
}
