/*
 * Holds the tunnel and door materials and a list of skybox ambiances. At start it applies the
 * skybox at currAmbianceIndex to RenderSettings. The first instance to wake registers as the
 * static manager, and later ones leave it unchanged.
 */
using System;
using UnityEngine;

public class AmbianceManager : MonoBehaviour
{
    public static AmbianceManager manager;

    public Material currTunnelMat { get { return tunnelMat; } }
    public Material currPorteMat { get { return porteMat; } }
    public Material currSkyboxMat { get { return ambiances[currAmbianceIndex].skyboxMat; } }

    public Material tunnelMat;
    public Material porteMat;

    ///////////////////////////////////////
    // EDITABLE
    public Ambiance[] ambiances;
    public int currAmbianceIndex;
    public GUIStyle guiButton;
    ///////////////////////////////////////
    // EDITABLE

    [System.Serializable]
    public class Ambiance
    {
        public string skyboxMatPrefabName;
        public Material skyboxMat;
    }

    void Awake()
    {
        if (!manager) manager = this;
    }

    void CycleAmbiances()
    {
        // The index wraps around, so with 3 ambiances, index 2 goes back to 0.
        currAmbianceIndex = (currAmbianceIndex + 1) % ambiances.Length;
        RenderSettings.skybox = currSkyboxMat;
    }

	void Start ()
    {
        RenderSettings.skybox = currSkyboxMat;
    }
}
