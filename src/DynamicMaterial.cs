using UnityEngine;
using System.Collections;

/// <summary>
/// Drives the floor's procedural material from the player's normalized position, either every frame
/// or from a coroutine at updateFrequencyHz.
/// </summary>
public class DynamicMaterial : MonoBehaviour {

    //our subsance reference
    public ProceduralMaterial substance;
    //a reference to the player which will react with the material
    public Transform player;

    //some debug helpers
    public bool doDebug;
    private Vector3 debugValues;

    //our stuff to influence the substance
    public bool everyFrame;
    public bool rebuildImmediately;

    //the performance stuff
    [Range(.1f, 60f)]
    public float updateFrequencyHz = 1f;
    public ProceduralProcessorUsage processorUsage = ProceduralProcessorUsage.One;

    //the colors we change in our material
    public Color planeColorMin = new Color(00/255f, 09/255f, 77/255f);
    public Color planeColorMax = new Color(48/255f, 93/255f, 124/255f);
    public Color gridColorMin = new Color(255f/255f, 118f/255f, 0/255f);
    public Color gridColorMax = new Color(0/255f, 255/255f, 255/255f);

    //the min and max bounds of our field - used for calculating normalized position which as a value between [0;1] of player position on it
    public Vector3 minLocation = new Vector3(-100f, 0f, -100f);
    public Vector3 maxLocation = new Vector3(100f, 0f, 100f);

    /// <summary>
    /// When everyFrame is set the coroutine skips its own update, so the material is rebuilt only
    /// once per frame.
    /// </summary>
    void Update()
    {
        if(everyFrame)
        {
            UpdateMaterial();
        }
    }

    public void UpdateMaterial()
    {
        //calculate the update
        Vector3 normalizedPos = CalculateNormalizedPosition();
        if(doDebug)
        {
            debugValues = normalizedPos;
        }

        //fun fun fun with colors and gradients:
        float xWeight = Mathf.Clamp(normalizedPos.x, 0f, 1f);
        // Positions outside minLocation..maxLocation are clamped, so colours stop changing at the
        // field's edge.
        float zWeight = Mathf.Clamp(normalizedPos.z, 0f, 1f);

        //lets start with just two gradients to change color 
        Color newPlaneColor = Color.Lerp(planeColorMin, planeColorMax, xWeight);
        Color newGridColor = Color.Lerp(gridColorMin, gridColorMax, zWeight);

        //and some simple influence with glow - this time as simple average
        float newGridWidth = (xWeight + zWeight) / 2f;
        //and now adjust the glow to make it visible
        newGridWidth *= .2f;
        // The grid width ranges from 0.01 at the min corner to 0.21 at the max corner; at the
        // centre, weights 0.5 and 0.5 give 0.5 * 0.2 + 0.01 = 0.11.
        newGridWidth += .01f;

        //set the new values
        substance.SetProceduralColor("planeColor", newPlaneColor);
        substance.SetProceduralColor("gridColor", newGridColor);
        substance.SetProceduralFloat("gridWidth", newGridWidth);

        //update the material - using the immidiate toggle
        if (rebuildImmediately)
        {
            substance.RebuildTexturesImmediately();
        }
        else if (!substance.isProcessing)
        {
            // A new asynchronous rebuild starts only after the previous one finishes; values set
            // while it runs are applied by a later call.
            substance.RebuildTextures();
        }
    }

    void Awake()
    {
        CheckPlayer();
        CheckProceduralMaterial();
        // CheckPlayer or CheckProceduralMaterial may disable the component, in which case
        // substance can be null and configuring must be skipped.
        if (enabled)
            ConfigureSubstanceForDynamicUpdates();
    }

    /// <summary>
    /// The processor usage is set on the static ProceduralMaterial property, so it affects every
    /// procedural material, not just this one.
    /// </summary>
    void ConfigureSubstanceForDynamicUpdates()
    {
        //usage
        ProceduralMaterial.substanceProcessorUsage = processorUsage;
        //caching the value into memory - increase addtional memory but improves performance
        substance.CacheProceduralProperty("glowAmount", true);
        substance.CacheProceduralProperty("glowSize", true);
        substance.CacheProceduralProperty("blurIntensity", true);
    }

    void CheckPlayer()
    {
        if (player == null)
        {
            //can we find him by tag?
            var playerGo = GameObject.FindGameObjectWithTag("Player");
            if (playerGo == null)
            {
                Debug.LogWarningFormat(this, "DynamicMaterial of {0} needs to either have a player assigned or a player GameObject that is tagged with 'Player'", name);
                enabled = false;
                return;
            }
            player = playerGo.transform;
        }
    }

    void CheckProceduralMaterial()
    {
        if(!ProceduralMaterial.isSupported)
        {
            Debug.LogWarningFormat("Platform {0} or this device does not support procedural materials", Application.platform);
        }

        if (substance == null)
        {
            //search for material on the renderer
            var rend = GetComponent<MeshRenderer>();
            if (rend != null)
            {
                foreach(var mat in rend.materials)
                {
                    if(mat is ProceduralMaterial)
                    {
                        substance = (ProceduralMaterial)mat;
                        break;
                    }
                }
            }

            if (substance == null)
            {
                Debug.LogWarningFormat(this, "DynamicMaterial on {0} has no procedural material assigned => disabled!", name);
                enabled = false;
                return;
            }
        }

        if(substance.loadingBehavior == ProceduralLoadingBehavior.BakeAndDiscard)
        {
            Debug.LogWarningFormat(this, "Substance {0} is not configured for dynamic changes - do not use Bake and Discard!", substance.name);
            enabled = false;
            return;
        }
        
    }

    void Start()
    {
        // Start is not called while the component is disabled, so a failed check in Awake also
        // prevents the update loop.
        StartCoroutine(UpdateMaterialLoop());
    }

    public IEnumerator UpdateMaterialLoop()
    {
        while (true)
        {
            if (!everyFrame)
                UpdateMaterial();

            //wait X seconds
            yield return new WaitForSeconds(1f / updateFrequencyHz);
        }
    }

    void OnGUI()
    {
        if (doDebug)
        {
            GUI.Label(new Rect(10, 10, 200, 20), string.Format("Normalized Pos: {0}", debugValues));
        }
    }

    /// <summary>
    /// Maps minLocation to 0 and maxLocation to 1 on each axis; with the defaults, x = 50 gives (50
    /// + 100) / 200 = 0.75.
    /// </summary>
    Vector3 CalculateNormalizedPosition()
    {
        Vector3 currPos = player.position;

        //calculate pos relative to start
        Vector3 relativePos = currPos - minLocation;
        //calculate the 'length' of our coordinate system to divide position with
        Vector3 unitDistance = maxLocation - minLocation;

        //divide our pos by it to get a normalized value
        relativePos.x = NormalizePos(relativePos.x, unitDistance.x);
        relativePos.y = NormalizePos(relativePos.y, unitDistance.y);
        relativePos.z = NormalizePos(relativePos.z, unitDistance.z);

        return relativePos;
    }

    float NormalizePos(float current, float max)
    {
        // A zero-length axis, such as y with the default bounds, returns 0 rather than dividing by
        // zero.
        return (max != 0f) ? current / max : 0f;
    }
}
