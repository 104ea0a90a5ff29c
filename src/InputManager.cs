using UnityEngine;

/// <summary>
/// Keyboard menu navigation: while KeyboardControls is on, the arrow keys, Return and Escape become
/// Commands for the screen that holds the focus (CurrentActiveInputHandler); until a screen takes it,
/// the bottom bar's page navigation has it.
/// </summary>
public class InputManager : FSGSingleton<InputManager>
{
    public enum Command
    {
        Left,
        Right,
        Up,
        Down,
        Submit,
        Escape,
    }

    public interface IInputHandler
    {
        void SetFocus(bool state);
        void OnInputCommand(Command command);
        GameObject GetSelectedGameObject();
    }

    private static readonly KeyCode[] _keys = { KeyCode.LeftArrow, KeyCode.RightArrow, KeyCode.UpArrow, KeyCode.DownArrow, KeyCode.Return, KeyCode.Escape };

    public IInputHandler CurrentActiveInputHandler { get; set; }

    /// <summary>
    /// On where there is a keyboard: every platform but phones.
    /// </summary>
    public bool KeyboardControls
    {
        get { return Application.platform != RuntimePlatform.Android && Application.platform != RuntimePlatform.IPhonePlayer; }
    }

    private void Update()
    {
        if (!KeyboardControls)
            return;

        for (int i = 0; i < _keys.Length; i++)
        {
            if (Input.GetKeyDown(_keys[i]))
                (CurrentActiveInputHandler ?? FSGSingleton<UIManager>.Instance.BottomBarUIInstance).OnInputCommand((Command)i);
        }
    }
}
