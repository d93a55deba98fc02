/*
 * Static Unity helpers covering squared and planar distance math, vector and transform component
 * setters, and signed angles. They also include scale and alpha tweens that reshape the tween's
 * animation curve, a screenshot shown on a fake screen texture while scene groups are disabled,
 * and recursive child searches. The fake-screen calls run as a pair in order. FadeAndFakeScreenIn
 * captures a frame into the FakeTexture widget and disables groups through DisabledManager.
 * FadeAndFakeScreenOut re-enables them and fades the texture out. Both share flags on
 * LevelCreation.Instance and find scene objects by name.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.InteropServices;

public static class GenericTool {
	
	 public static readonly Vector3 Zero = Vector3.zero;
	 
    /// <summary>
    /// Rotations about the world up axis by 90, -90 and -45 degrees, built once when the type
    /// initializes.
    /// </summary>
    public static Quaternion QuaternionRotRight = Quaternion.AngleAxis(90f, Vector3.up);
    public static Quaternion QuaternionRotLeft = Quaternion.AngleAxis(-90f, Vector3.up);
    public static Quaternion QuaternionRotSemiLeft = Quaternion.AngleAxis(-45f, Vector3.up);

    /// <summary>
    /// GetNavMeshLayerFromName gives a layer index, and shifting 1 by it gives that single layer's
    /// bit mask; for example, index 3 gives 8.
    /// </summary>
    public static int GetNavmeshMaskFromLayer(string layerName)
    {
        return 1 << NavMesh.GetNavMeshLayerFromName(layerName);
    }

    /// <summary>
    /// Squared distance skips the square root, so compare it against a squared threshold; for
    /// example, (0,0,0) to (1,2,2) gives 9.
    /// </summary>
    public static float GetDistanceSq(Vector3 one, Vector3 two)
    {
        return (one.x - two.x) * (one.x - two.x) + (one.y - two.y) * (one.y - two.y) + (one.z - two.z) * (one.z - two.z);
    }

    /// <summary>
    /// Ignores height and measures only in the XZ plane; for example, (0,5,0) to (3,0,4) gives 25.
    /// </summary>
    public static float GetDistanceWithoutYSq(Vector3 one, Vector3 two)
    {
        return (one.x - two.x) * (one.x - two.x) + (one.z - two.z) * (one.z - two.z);
    }

    /// <summary>
    /// Square root of the XZ squared distance; the previous example gives 5.
    /// </summary>
    public static float GetDistanceWithoutY(Vector3 one, Vector3 two)
    {
        return Mathf.Sqrt((one.x - two.x) * (one.x - two.x) + (one.z - two.z) * (one.z - two.z));
    }

    /// <summary>
    /// Distance in the XY plane, with z ignored.
    /// </summary>
    public static float GetDistanceWithoutZ(Vector3 one, Vector3 two)
    {
        return Mathf.Sqrt((one.x - two.x) * (one.x - two.x) + (one.y - two.y) * (one.y - two.y));
    }

    public static void SetXZ(this Vector3 vector, Vector3 other)
    {
        vector = new Vector3(other.x, vector.y, vector.z);
    }

    /// <summary>
    /// The vector is taken by ref so the assignment reaches the caller's variable; Vector3 is a
    /// struct, so without ref only a copy would change.
    /// </summary>
    public static void SetX(this ref Vector3 vector, float x)
    {
        vector = new Vector3(x, vector.y, vector.z);
    }

    public static void SetY(this ref Vector3 vector, float y)
    {
        vector = new Vector3(vector.x, y, vector.z);
    }

    /// <summary>
    /// localPosition returns a struct copy, so one component can't be set on it directly; the whole
    /// vector is rebuilt with only this axis changed.
    /// </summary>
    public static void SetXLocal(this Transform transform, float x)
    {
        transform.localPosition = new Vector3(x, transform.localPosition.y, transform.localPosition.z);
    }

    public static void SetYLocal(this Transform transform, float y)
    {
        transform.localPosition = new Vector3(transform.localPosition.x, y, transform.localPosition.z);
    }

    public static void SetZLocal(this Transform transform, float z)
    {
        transform.localPosition = new Vector3(transform.localPosition.x, transform.localPosition.y, z);
    }

    /// <summary>
    /// Setting Transform.parent keeps the world scale, which alters localScale under a scaled
    /// parent, so the old local scale is written back afterwards.
    /// </summary>
    public static void SetParentNGUI(this GameObject child, GameObject parent)
    {
        Vector3 localScale = child.transform.localScale;
        child.transform.parent = parent.transform;
        child.transform.localScale = localScale;
    }
    /// <summary>
    /// Signed angle in degrees, -180 to 180, from atan2 of the cross product projected on n and the
    /// dot product. For example, v1 forward, v2 right and n up give Cross = up, Dot = 0, so the
    /// result is +90.
    /// </summary>
    public static float AngleSigned(this Vector3 v1, Vector3 v2, Vector3 n)
    {
        return Mathf.Atan2(
            Vector3.Dot(n, Vector3.Cross(v1, v2)),
            Vector3.Dot(v1, v2)) * Mathf.Rad2Deg;
    }

    /// <summary>
    /// Wraps x - y in radians into -pi..pi. For example, x = 3.5 and y = -3.0 differ by 6.5, which
    /// returns about 0.217 (6.5 - 2pi).
    /// </summary>
    public static float GetDistanceAngle(float x, float y)
    {
        return Mathf.Atan2(Mathf.Sin(x - y), Mathf.Cos(x - y));   // convert from Matlab atan2() to C++
    }

    /// <summary>
    /// Snaps to a uniform initialSizeX, tweens toward scale over timing seconds, and adds curve
    /// keys at 0.6 (maxScaleSize) and 0.9 (0.9). Curve values above 1 push the scale past the
    /// target before it settles.
    /// </summary>
    public static void TweenScaleBump(GameObject gameObject, Vector3 scale, float timing = 0.3f, float maxScaleSize = 1.5f, float initialSizeX = 0.9f)
    {
        if (System.Math.Abs(scale.x - gameObject.transform.localScale.x) < 0.1f)
        {
            gameObject.transform.localScale = gameObject.transform.localScale * 0.75f;
        }
        gameObject.transform.localScale = Vector3.one * initialSizeX;
        TweenScale tweener = TweenScale.Begin(gameObject, timing, scale);
        tweener.animationCurve.AddKey(0.6F, maxScaleSize);
        tweener.animationCurve.AddKey(0.9F, 0.9F);
    }
    /// <summary>
    /// The start scale already equals the target in x and z, so only y animates, from initialSizeX;
    /// the late key uses lower instead of a fixed 0.9.
    /// </summary>
    public static void TweenScaleBumpOneY(GameObject gameObject, Vector3 scale, float timing = 0.3f, float maxScaleSize = 1.5f, float initialSizeX = 0.9f, float lower = 0.9f)
    {
        if (System.Math.Abs(scale.x - gameObject.transform.localScale.x) < 0.1f)
        {
            gameObject.transform.localScale = gameObject.transform.localScale * 0.75f;
        }
        gameObject.transform.localScale = new Vector3(scale.x, initialSizeX, scale.z);
        TweenScale tweener = TweenScale.Begin(gameObject, timing, scale);
        tweener.animationCurve.AddKey(0.6F, maxScaleSize);
        tweener.animationCurve.AddKey(0.9F, lower);
    }
    /// <summary>
    /// Tween the scale, optimized for UIPannel lol 
    /// </summary>
    /// <param name="gameObject">Game object.</param>
    /// <param name="scale">Scale.</param>
    /// <param name="timing">Timing.</param>
    /// <param name="defaultScale">Starting scale.</param>
	public static void TweenScaleBump2(GameObject gameObject, Vector3 scale, [Optional][DefaultParameterValue(0.3f)]float timing, [Optional]Vector3 defaultScale, float maxValue = 1.22f)
    {
        // The start scale comes straight from defaultScale. If the caller omits it, the [Optional]
        // struct parameter arrives as default(Vector3), so the tween grows from zero.
        gameObject.transform.localScale = defaultScale;
        TweenScale tweener = TweenScale.Begin(gameObject, timing, scale);
        // Overshoot to 1.22 at 46% of the tween, then a dip to 0.96 at 70% before reaching the
        // target.
        tweener.animationCurve.AddKey(0.46F, 1.22F);
        tweener.animationCurve.AddKey(0.7F, 0.96F);
    }
    public static void TweenScaleBumpIn(GameObject gameObject, Vector3 scale)
    {
        if (System.Math.Abs(scale.x - gameObject.transform.localScale.x) < 0.1f)
        {
            gameObject.transform.localScale = gameObject.transform.localScale * 0.75f;
        }
        gameObject.transform.localScale = Vector3.one * 0.9f;
        TweenScale tweener = TweenScale.Begin(gameObject, 0.2f, scale);
        // Removing the first key lets the new time-0 key define the start weight. A value of 1
        // there means the tween begins at its target, dips to 0.25, then overshoots to 1.25 before
        // ending.
        tweener.animationCurve.RemoveKey(0);
        tweener.animationCurve.AddKey(0.0f, 1f);
        tweener.animationCurve.AddKey(0.3f, 0.25f);
        tweener.animationCurve.AddKey(0.85f, 1.25f);
        gameObject.transform.localScale = Vector3.one;

    }

    /// <summary>
    /// Pops in from zero to a fixed uniform scale over 0.15 seconds; ignoreTimeScale runs the tween
    /// on real time regardless of Time.timeScale.
    /// </summary>
    public static void TweenBumpButton(GameObject gameObject)
    {
        gameObject.transform.localScale = new Vector3(0.0f, 0.0f, 0.0f);
        TweenScale tweener = TweenScale.Begin(gameObject, 0.15f, Vector3.one * 0.6109194f);
        tweener.animationCurve.RemoveKey(0);
        tweener.animationCurve.AddKey(0.0f, 1f);
        tweener.animationCurve.AddKey(0.2f, 0.9f);
        tweener.ignoreTimeScale = true;
    }

    public static TweenScale TweenBumpBounce(GameObject target, float tweenTiming = 0.15f, float initialKey = 1f, float mediumKey = 0.9f, bool ignoreTimeScale = true)
    {
        var baseScale = target.transform.localScale;
        var tweener = TweenScale.Begin(target, tweenTiming, baseScale);
        // Begin records the current scale as the start; overriding it with zero makes the bounce
        // grow from nothing to the original scale, following initialKey then mediumKey at a
        // quarter of the duration.
        tweener.from = new Vector3(0.0f, 0.0f, 0.0f);
        tweener.animationCurve.RemoveKey(0);
        tweener.animationCurve.AddKey(0.0f, initialKey);
        tweener.animationCurve.AddKey(0.25f, mediumKey);
        tweener.ignoreTimeScale = ignoreTimeScale;
        return tweener;
    }

    public static void TweenFadeOff(GameObject gameObject)
    {
        // Alpha fades to zero while scale shrinks to 0.75, both over 0.15 seconds and starting
        // together.
        TweenAlpha tweenerAlpha = TweenAlpha.Begin(gameObject, 0.15f, 0.0f);
        TweenScale tweenerScale = TweenScale.Begin(gameObject, 0.15f, Vector3.one * 0.75f);
        TweenAlpha tweenRotable = TweenAlpha.Begin(gameObject, 0.15f, 0.0f);
    }

	public static IEnumerator FadeAndFakeScreenIn(bool disableComponent = true)
	{
		//take a screenshot 
		yield return new WaitForEndOfFrame();
		// Capture happens after the end-of-frame wait so the rendered frame is complete.
		RenderTexture screen = CaptureScreen();
		LevelCreation.Instance.DarkMoney = true;
		UIRoot root = GameObject.Find("Root_ColorWar").GetComponent<UIRoot>();
		UITexture fakeTexture = GameObject.Find("FakeTexture").GetComponent<UITexture>();
		// Any earlier texture on the widget is destroyed before the new capture replaces it.
		if (fakeTexture.mainTexture != null)
		{
			Object.Destroy(fakeTexture.mainTexture);
		}
		fakeTexture.enabled = true;
		fakeTexture.alpha = 1.0f;
		fakeTexture.mainTexture = screen;
		fakeTexture.height = root.manualHeight;
		// Width follows height and camera aspect; for example, manualHeight 720 with a 16:9 camera
		// (aspect about 1.778) gives 1280.
		fakeTexture.width = (int)(((float)root.manualHeight) * root.GetComponentInChildren<Camera>().aspect);
		// A zero-duration alpha tween plus a direct alpha write hide BackgroundGrey at once.
		TweenAlpha.Begin(LevelCreation.Instance.BackgroundGrey.gameObject, 0.0f, 0.0f);
		LevelCreation.Instance.BackgroundGrey.alpha = 0.0f;
		if (disableComponent)
		{
			// FrontUI is disabled first and a frame is rendered before Code and Root_Gameplay are
			// disabled.
			DisabledManager.Instance.DisableObject("FrontUI");
			yield return new WaitForEndOfFrame();
			DisabledManager.Instance.DisableObject("Code");
			DisabledManager.Instance.DisableObject("Root_Gameplay");
		}
	}


	public static void FadeAndFakeScreenOut()
	{
		DisabledManager.Instance.EnabledObject("Code");
		DisabledManager.Instance.EnabledObject("Root_Gameplay");
		DisabledManager.Instance.EnabledObject("FrontUI");
		// A static class cannot start coroutines, so the fade runs on DisabledManager.Instance.
		DisabledManager.Instance.StartCoroutine(FadeAndFakeScreenOutEnumerator());
    }

    /// <summary>
    /// After 0.3 s, clears RealCreationMapHidden and fades FakeTexture out over 0.2 s. After
    /// another 0.2 s it disables the widget and clears BlockMapModification and IsUsed, so those
    /// stay set for about half a second after FadeAndFakeScreenOut.
    /// </summary>
    public static IEnumerator FadeAndFakeScreenOutEnumerator()
    {
        yield return new WaitForSeconds(0.3f);
        LevelCreation.Instance.RealCreationMapHidden = false;
        UITexture fakeTexture = GameObject.Find("FakeTexture").GetComponent<UITexture>();
        TweenAlpha.Begin(fakeTexture.gameObject, 0.2f, 0.0f);
        yield return new WaitForSeconds(0.2f);
        fakeTexture.enabled = false;
        LevelCreation.Instance.BlockMapModification = false;
        MenusManager.Instance.IsUsed = false;
    }

	private static RenderTexture CaptureScreen()
	{
		return DrawToTexture();
	}

	static RenderTexture DrawToTexture()
	{
		Camera renderCam = null;
		// If several cameras carry the FinalCamera tag, the last one in the list wins.
		foreach (Camera cam in Camera.allCameras)
		{
			if (cam.tag == "FinalCamera")
			{
				renderCam = cam;
			}
		}

		// The texture is sized to that camera's pixels, uses a half-float ARGB format and has no
		// depth buffer.
		var rt = new RenderTexture((int)renderCam.pixelWidth, (int)renderCam.pixelHeight, 0, RenderTextureFormat.ARGBHalf);
		rt.filterMode = FilterMode.Bilinear;
		// The main camera renders first, then FinalCamera draws into the same texture over it;
		// each targetTexture is reset to null so both go back to drawing on screen.
		Camera.main.targetTexture = rt;
		Camera.main.Render();
		Camera.main.targetTexture = null;
		
		renderCam.targetTexture = rt;
		renderCam.Render();
		renderCam.targetTexture = null;
		return rt;
	}
    /// <summary>
    /// Depth-first search of descendants only, not the parent itself. Each child is checked, then
    /// its subtree, before the next sibling, and the first match in that order is returned; null if
    /// none.
    /// </summary>
    public static T GetComponentInChildren<T>(Transform parent) where T : Component
    {
        int childCount = parent.childCount;
        for (int i = 0; i < childCount; i++)
        {
            Transform child = parent.GetChild(i);
            T component = child.GetComponent<T>();
            if (component != null)
            {// return the first match
                return component;
            }
            // DO A RECURSIVE TRIP
            T found = GetComponentInChildren<T>(child);
            if (found != null)
            {
                return found;
            }
        }
        return null;
    }
    /// <summary>
    /// Retrieve all components or script classes of type T, from all child game objects.
    /// </summary>
    /// <param name="parent">Parent game object whose child game objects are to be searched.</param>
    /// <returns>Returns a list of components or script classes of type T, from all child objects.</returns>
    public static List<T> GetComponentsInChildren<T>(Transform parent) where T : Component
    {
        // Unlike the single-result search, this includes the parent itself and then every child
        // subtree depth-first. Only the first T on each object is collected, since GetComponent
        // returns one.
        List<T> componentList = new List<T>();
        T component = parent.GetComponent<T>();
        if (component != null)
        {
            componentList.Add(component);
        }
        for (int i = 0; i < parent.childCount; ++i)
        {
            // Get the child object
            Transform childObj = parent.GetChild(i);
            // Get the components of that child object
            componentList.AddRange(GetComponentsInChildren<T>(childObj));
        }
        return componentList;
    }

    public static Transform FindInChildren(Transform parent, string name)
    {
        // A null or empty name returns the parent itself.
        if (string.IsNullOrEmpty(name))
        {
            return parent;
        }
        else
        {
            return FindChildrenRecursively(parent, name);
        }
    }
    public static Transform FindChildrenRecursively(Transform parent, string name)
    {
        // Transform.GetComponentsInChildren includes the parent and, by default, skips inactive
        // objects. A parent whose own name matches is returned, and inactive descendants are not
        // found.
        Transform[] children = parent.GetComponentsInChildren<Transform>();
        for (int i = 0; i < children.Length; i++)
        {
            if (children[i].name == name)
            {
                return children[i];
            }
        }
        return null;
    }
}
