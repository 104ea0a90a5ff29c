using System.Collections.Generic;
using MovementEffects;
using UnityEngine.UI;

/// <summary>
/// Types a text into a Text one character at a time, like an LED board: a text longer than the board
/// scrolls through its last maxChars characters; when it is all out it stays for holdTime and, when
/// looping, starts again from empty.
/// </summary>
public class AutoTextTyper : FSGSingleton<AutoTextTyper>
{
    private readonly Dictionary<Text, CoroutineHandle> _typing = new Dictionary<Text, CoroutineHandle>();

    public void SetText(Text target, string text, bool loop, float holdTime, float secondsPerChar, int maxChars)
    {
        ResetText(target);
        _typing[target] = Timing.RunCoroutine(TypeText(target, text, loop, holdTime, secondsPerChar, maxChars));
    }

    public void ResetText(Text target)
    {
        CoroutineHandle handle;
        if (_typing.TryGetValue(target, out handle))
        {
            Timing.KillCoroutines(handle);
            _typing.Remove(target);
        }
        target.text = string.Empty;
    }

    private IEnumerator<float> TypeText(Text target, string text, bool loop, float holdTime, float secondsPerChar, int maxChars)
    {
        do
        {
            for (int shown = 1; shown <= text.Length; shown++)
            {
                int start = System.Math.Max(0, shown - maxChars);
                target.text = text.Substring(start, shown - start);
                yield return Timing.WaitForSeconds(secondsPerChar);
            }
            yield return Timing.WaitForSeconds(holdTime);
        } while (loop);
    }
}
