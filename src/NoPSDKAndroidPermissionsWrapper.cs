using System;
using LitJson;

/// <summary>
/// Android runtime permissions without the PSDK. A request is answered by a JSON message (the
/// permissions and their grant results) passed to OnRequestPermissionsResult, which the Java side
/// reaches through NoPSDKAndroidPermissionsWrapperDelegate. On this platform every permission is
/// already held, so a request is answered at once, all granted.
/// </summary>
public class NoPSDKAndroidPermissionsWrapper
{
    private static NoPSDKAndroidPermissionsWrapper _instance;

    public static NoPSDKAndroidPermissionsWrapper Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = new NoPSDKAndroidPermissionsWrapper();
            }
            return _instance;
        }
    }

    public event Action<string[], bool[]> OnRequestPermissionsResultEvent;

    public bool CheckSelfPermission(string permission)
    {
        return true;
    }

    public bool ShouldShowRequestPermissionRationale(string permission)
    {
        return false;
    }

    public void RequestPermissions(string[] permissions)
    {
        PermissionsResult result = new PermissionsResult();
        result.permissions = permissions;
        result.grantResults = new bool[permissions.Length];
        for (int i = 0; i < permissions.Length; i++)
        {
            result.grantResults[i] = CheckSelfPermission(permissions[i]);
        }
        OnRequestPermissionsResult(JsonMapper.ToJson(result));
    }

    private void OnRequestPermissionsResult(string message)
    {
        PermissionsResult result = JsonMapper.ToObject<PermissionsResult>(message);
        if (OnRequestPermissionsResultEvent != null)
        {
            OnRequestPermissionsResultEvent(result.permissions, result.grantResults);
        }
    }

    public class PermissionsResult
    {
        public string[] permissions;
        public bool[] grantResults;
    }
}
