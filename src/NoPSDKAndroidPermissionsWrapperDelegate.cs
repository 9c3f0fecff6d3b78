/*
 * Receives the Java-side permission-result callback through an AndroidJavaProxy and forwards its
 * message, by reflection, to the wrapper singleton's non-public instance method
 * OnRequestPermissionsResult.
 */
using UnityEngine;
using System;

internal class NoPSDKAndroidPermissionsWrapperDelegate : AndroidJavaProxy
{
	public NoPSDKAndroidPermissionsWrapperDelegate() : base("com.tabtale.publishingsdk.core.utils.permissions.AndroidPermissionsWrapperDelegate")
	{

	}

    public void onRequestPermissionsResult(String message)
	{
        System.Reflection.MethodInfo method = NoPSDKAndroidPermissionsWrapper.Instance.GetType().GetMethod("OnRequestPermissionsResult", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);
        
        // If no such method is found, the result is silently dropped.
        if (method != null)
            method.Invoke(NoPSDKAndroidPermissionsWrapper.Instance, new object[] { message });
	}
}
