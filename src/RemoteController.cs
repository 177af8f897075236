/*
 * Each Update, keyboard and joystick key edges are copied onto named buttons of Rewired custom
 * controller 0. A key-down sets the button true and a key-up sets it false, so the button reads as
 * held in between.
 */
using UnityEngine;
using Rewired;

/// <summary>
/// Maps keyboard keys to a Rewired custom controller so you can control the game
/// with a keyboard for testing.
/// </summary>
public class RemoteController : MonoBehaviour
{
    private CustomController remoteController;

    /// <summary>
    /// Given as a raw key code number; it is one of three keys that drive the centre button.
    /// </summary>
    private KeyCode DPAD_CENTER = (KeyCode)10;

    void Awake()
    {
        remoteController = ReInput.controllers.GetCustomController(0); // get the custom controller
    }

    void Update()
    {
        // Any of the three keys presses the centre button.
        if (Input.GetKeyDown(DPAD_CENTER) || Input.GetKeyDown(KeyCode.Space) || Input.GetKeyDown(KeyCode.JoystickButton0))
        {
            // DPad_Center button down
            remoteController.SetButtonValue("DPAD_CENTER", true);
        }

        // Releasing any one of the three keys releases the centre button, even while another of
        // them is still held.
        if (Input.GetKeyUp(DPAD_CENTER) | Input.GetKeyUp(KeyCode.Space) || Input.GetKeyUp(KeyCode.JoystickButton0))
        {
            // DPad_Center button up
            remoteController.SetButtonValue("DPAD_CENTER", false);
        }

        if (Input.GetKeyDown(KeyCode.UpArrow))
        {
            remoteController.SetButtonValue("DPAD_UP", true);
        }

        if (Input.GetKeyUp(KeyCode.UpArrow))
        {
            remoteController.SetButtonValue("DPAD_UP", false);
        }

        if (Input.GetKeyDown(KeyCode.DownArrow))
        {
            remoteController.SetButtonValue("DPAD_DOWN", true);
        }

        if (Input.GetKeyUp(KeyCode.DownArrow))
        {
            remoteController.SetButtonValue("DPAD_DOWN", false);
        }

        if (Input.GetKeyDown(KeyCode.LeftArrow))
        {
            remoteController.SetButtonValue("DPAD_LEFT", true);
        }

        if (Input.GetKeyUp(KeyCode.LeftArrow))
        {
            remoteController.SetButtonValue("DPAD_LEFT", false);
        }

        if (Input.GetKeyDown(KeyCode.RightArrow))
        {
            remoteController.SetButtonValue("DPAD_RIGHT", true);
        }

        if (Input.GetKeyUp(KeyCode.RightArrow))
        {
            remoteController.SetButtonValue("DPAD_RIGHT", false);
        }

        // The menu key also writes a log entry when pressed.
        if (Input.GetKeyDown(KeyCode.Menu))
        {
            TLog.Log("Remote_Menu");
            remoteController.SetButtonValue("REMOTE_MENU", true);
        }

        if (Input.GetKeyUp(KeyCode.Menu))
        {
            remoteController.SetButtonValue("REMOTE_MENU", false);
        }

        if (Input.GetKeyDown(KeyCode.Escape))
        {
            remoteController.SetButtonValue("REMOTE_BACK", true);
        }

        if (Input.GetKeyUp(KeyCode.Escape))
        {
            remoteController.SetButtonValue("REMOTE_BACK", false);
        }
    }
}
