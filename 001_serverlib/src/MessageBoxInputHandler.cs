using UnityEngine;

/// <summary>
/// A message on the board with an OK button (and a cancel button when it has a text); OK calls
/// the handler. Either button closes it.
/// </summary>
public class MessageBoxInputHandler : CardInputHandler {
  public delegate void MessageBoxHandler();

  string mMessage;
  string mOkText;
  string mCancelText;
  MessageBoxHandler mOnOk;

  public MessageBoxInputHandler(AppUi aui, string msg, string okText, string cancelText, MessageBoxHandler onOk) : base(aui) {
    mMessage = msg;
    mOkText = okText;
    mCancelText = cancelText;
    mOnOk = onOk;
  }

  public override void OnGui() {
    GUILayout.BeginArea(GuiSetup.CenterRect(400, 200));
    GUILayout.BeginVertical("box");
    GUILayout.Label(mMessage);
    GUILayout.BeginHorizontal();
    if (GUILayout.Button(mOkText)) {
      ui.PopInputHandler();
      if (mOnOk != null)
        mOnOk();
    } else if (mCancelText != null && GUILayout.Button(mCancelText)) {
      ui.PopInputHandler();
    }
    GUILayout.EndHorizontal();
    GUILayout.EndVertical();
    GUILayout.EndArea();
  }
}
