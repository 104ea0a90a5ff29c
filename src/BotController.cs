/*
 * Plays the game unattended through repeated multiplayer races. Start reads candidate names from a
 * text asset and launches RunBot. RunBot randomizes skins, waits for the PlayFab login, sets a
 * random display name, joins a random lobby race, presses ready and sets the car's driver settings
 * once the race has started. When the race ends or a wait times out, CleanAndRestart leaves the
 * race and room and starts a fresh RunBot after 10 seconds.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using FSG.Log;
using UnityEngine;
using UnityEngine.EventSystems;

public class BotController : MonoBehaviour
{
    public TextAsset BotNamesTextAsset;

    private List<string> _randomNames = new List<string>();

    /// <summary>
    /// Set by OnNameChanged on success and never cleared. Later runs still request a new name, but
    /// they skip the wait for it.
    /// </summary>
    private bool _isNameChanged;

    void Start()
    {
        ParseNames();

        StartBotRoutine(10f);
    }

    private void StartBotRoutine(float waitTime)
    {
        StartCoroutine(RunBot(waitTime));
    }

    private IEnumerator RunBot(float initWaitTime)
    {
        yield return new WaitForSeconds(initWaitTime);

        ChangeCarSkins();

        yield return new WaitForSeconds(5f);

        // Polls every 5 seconds until PlayFab reports a logged-in client, before asking for a
        // name.
        while (!PlayFab.PlayFabClientAPI.IsClientLoggedIn())
        {
            yield return new WaitForSeconds(5f);
        }
        ChangeName();

        // Only a result of exactly "Success" in OnNameChanged ends this wait; a failure tries
        // another name.
        while (!_isNameChanged)
        {
            yield return new WaitForSeconds(10f);
        }

        UIManager.Instance.ScrollableMainMenuInstance.SetScrollableMenu(GameConstants.ScrollableMenu.MultiPlayerCreateRace, true);

        yield return new WaitForSeconds(1f);
        UIManager.Instance.ShowUI(UIManager.UIScreen.MultiPlayerLobby);

        yield return new WaitForSeconds(1f);

        // An empty lobby list leaves nothing to join, so this polls every 5 seconds with no
        // timeout.
        while (UIManager.Instance.MultiPlayerLobbyUIInstance.LobbyElements.Count == 0)
        {
            FSGDebug.LogFormat("No MP Races so wait...");
            yield return new WaitForSeconds(5f);
        }

        yield return new WaitForSeconds(1f);

        // Presses join random every 3 seconds while the lobby screen is still showing; leaving
        // that screen ends the loop.
        while (UIManager.Instance.CurrentUIScreen == UIManager.UIScreen.MultiPlayerLobby)
        {
            yield return new WaitForSeconds(3f);
            FSGDebug.Log("Clicked Join random room button.");
            UIManager.Instance.MultiPlayerLobbyUIInstance.OnJoinRandomGameButtonClicked();
        }

        int waitingTime = 0;
        
        // Gives Photon about 100 one-second polls to report being in a room. On the 101st failed
        // check it cleans up, restarts and ends this run.
        while (!PhotonNetwork.inRoom)
        {
            waitingTime++;
            if (waitingTime > 100)
            {
                CleanAndRestart();
                FSGDebug.LogFormat("Waited too long - exit.");
                yield break;
            }
            yield return new WaitForSeconds(1f);
        }

        // Sends a synthetic pointer click to each ready button that is still interactable, taking
        // the same EventSystem path as a real tap.
        foreach (WaitingRoomElementHandler handler in UIManager.Instance.MultiPlayerWaitingRoomUIInstance.WaitingRoomElements)
        {
            if (handler.ReadyCheckButton.IsInteractable())
            {
                var pointer = new PointerEventData(EventSystem.current);
                ExecuteEvents.Execute(handler.ReadyCheckButton.gameObject, pointer, ExecuteEvents.pointerClickHandler);
            }
        }

        waitingTime = 0;
        while (UIManager.Instance.CurrentUIScreen != UIManager.UIScreen.InGame)
        {
            waitingTime++;
            if (waitingTime > 100)
            {
                CleanAndRestart();
                FSGDebug.LogFormat("Waited too long - exit.");
                yield break;
                
            }
            FSGDebug.LogFormat("Not in game yet - {0}", waitingTime);
            yield return new WaitForSeconds(1f);
        }


        while (PlayerAPI.Instance == null)
        {
            FSGDebug.LogFormat("No player yet");
            yield return new WaitForSeconds(1f);            
        }

        yield return new WaitForSeconds(5f);

        // Replaces the first driver settings entry with medium-difficulty settings for the last
        // played track and car type, before the car inputs are changed.
        ApplicationManager.Instance.IRDSLoader.driverSettings[0] = ImportSpreadSheetDataManager.Instance.GetDriverSettings(PlayerPreferencesManager.Instance.Prefs.Tracks.LastPlayedTrack,
                                                                                                                          PlayerPreferencesManager.Instance.Prefs.Cars.LastPlayedCarType, 
                                                                                                                          GameConstants.AIDifficulty.Medium);
        FSGDebug.LogFormat("Setting auto pilot for {0} {1}", PlayerPreferencesManager.Instance.Prefs.Tracks.LastPlayedTrack, PlayerPreferencesManager.Instance.Prefs.Cars.LastPlayedCarType);
        IRDSCarControllInput carInputs = PlayerAPI.Instance.CarControllerAiInstance.GetCarInputs();
        carInputs.carPilot = false;
        PlayerAPI.Instance.CarControllerAiInstance.onRaceEnd += OnRaceEnded;
    }

    void CleanAndRestart()
    {
        //leave this race cleanly
        ApplicationManager.Instance.ExitRace(false, false, true);
        PhotonManager.Instance.LeaveRoom();

        // Starts a new coroutine instead of resuming the current one. Callers inside RunBot follow
        // this call with yield break, so only the new run continues.
        StartBotRoutine(10f);
    }

    void OnRaceEnded()
    {        
        var pointer = new PointerEventData(EventSystem.current);
        ExecuteEvents.Execute(UIManager.Instance.EndOfGameUIInstance.CloseGameButton.gameObject, pointer, ExecuteEvents.pointerClickHandler);
        CleanAndRestart();
    }

    private void ParseNames()
    {
        // Splits on newline characters only, without trimming, so every piece, even an empty one,
        // becomes a candidate name.
        var lines = Regex.Split(BotNamesTextAsset.text, "\n");

        for (var i = 0; i < lines.Length; i++)
        {
            _randomNames.Add(lines[i]);
        }
    }

    private void ChangeName()
    {
        var playerName = _randomNames[UnityEngine.Random.Range(0, _randomNames.Count)];

        PlayFabManager.Instance.SetPlayerDisplayName(playerName, OnNameChanged);

        FSGDebug.LogFormat("Changing name to {0}", playerName);
    }

    private void OnNameChanged(string nameChangeResult)
    {
        FSGDebug.LogFormat("Success result {0}", nameChangeResult);
        
        if (string.Compare(nameChangeResult, GameConstants.SUCCESS_KEY) == 0)
        {
            _isNameChanged = true;
            FSGDebug.LogFormat("Name changed so continue");
        }
        else
        {
            FSGDebug.LogErrorFormat("failed changing name. Reason: {0}", nameChangeResult);            
            // A failure immediately retries with another random name, with no retry limit.
            ChangeName();
        }
    }

    private void ChangeCarSkins()
    {
        // Shows the car selection screen around the random skin pick, then returns to the home
        // screen, where the later menu steps start.
        UIManager.Instance.ShowUI(UIManager.UIScreen.CarSelection);

        UIManager.Instance.CarSelectionUIInstance.SelectRandomSkins();

        UIManager.Instance.ShowUI(UIManager.UIScreen.HomeScreen);
    }
}
