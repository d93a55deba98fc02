using System.Collections;
using UnityEngine;

/// <summary>
/// The launching part of FireWorksManager: volleys of rockets until Stop.
/// </summary>
public partial class FireWorksManager
{
    /// <summary>
    /// Half the width and depth of the ground area, around what the camera looks at, that rockets
    /// start from.
    /// </summary>
    private const float LaunchSpread = 15f;

    /// <summary>
    /// Every 0.4 to 0.9 s, launches one to three rockets (type 0 particles) straight up from random
    /// spots of the viewed ground; Update makes them trail and burst. Ends once Stop has run.
    /// </summary>
    private IEnumerator ThrowFireworks()
    {
        while (m_canThrowFireworks && m_spriteBatchInfos != null)
        {
            int rockets = Random.Range(1, 4);
            for (int i = 0; i < rockets; i++)
            {
                AddShoot(GetLaunchPosition(), Vector3.up, Random.Range(15f, 20f), -5f, Random.Range(0.8f, 1.2f), 2f, 0);
            }
            yield return new WaitForSeconds(Random.Range(0.4f, 0.9f));
        }
    }

    private static Vector3 GetLaunchPosition()
    {
        Vector3 center = Vector3.zero;
        Vector3 right = Vector3.right;
        Vector3 forward = Vector3.forward;
        Camera camera = Camera.main;
        if (camera != null)
        {
            Transform cameraTransform = camera.transform;
            Vector3 look = cameraTransform.forward;
            // The ground point the camera looks at, when it looks down.
            if (look.y < 0f)
            {
                center = cameraTransform.position + look * (-cameraTransform.position.y / look.y);
                center.y = 0f;
            }
            right = cameraTransform.right;
            right.y = 0f;
            right.Normalize();
            forward = Vector3.Cross(right, Vector3.up);
        }
        return center + right * Random.Range(-LaunchSpread, LaunchSpread) + forward * Random.Range(-LaunchSpread, LaunchSpread);
    }
}
