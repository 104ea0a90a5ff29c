// Stands in for the racing AI's race camera: sits at the target car's chosen view (a child of its "CameraViews").
using UnityEngine;

public class IRDSCarCamera : MonoBehaviour
{
    const string VIEW_KEY = "IRDSCarCameraView";
    public Transform target { get; set; }

    public void ChangeToPlayerCar() { target = IRDSStatistics.CurrentCar.transform; }

    public Transform changeView()
    {
        PlayerPrefs.SetInt(VIEW_KEY, PlayerPrefs.GetInt(VIEW_KEY, 0) + 1);
        return CurrentView();
    }

    void LateUpdate()
    {
        Transform view = CurrentView();
        if (view == null) return;
        transform.position = view.position;
        transform.rotation = view.rotation;
    }

    Transform CurrentView()
    {
        Transform views = target == null ? null : target.Find("CameraViews");
        if (views == null || views.childCount == 0) return null;
        return views.GetChild(PlayerPrefs.GetInt(VIEW_KEY, 0) % views.childCount);
    }
}
