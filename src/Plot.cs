/*
 * Manages one crop plot whose stage drives its visuals. Update reapplies the current stage's
 * objects and material every frame, and SetPlot, fed by PlotManager's RPC, changes the stage and
 * seed. Once watered, a wall-clock timer runs, and after timeToGrow seconds the plot becomes grown
 * and shows the crop for its seed type: 1 carrot, 2 beet, 3 sweet potato. Sell-zone plots keep the
 * stage set in the inspector.
 */
using System;
using UnityEngine;

public class Plot : MonoBehaviour
{
    /// <summary>
    /// SetPlot casts ints to these values, so order matters: untilled 0, tilled 1, seeded 2,
    /// watered 3, grown 4, sell 5.
    /// </summary>
    public enum Stage { untilled, tilled, seeded, watered, grown, sell }
    public Stage stage;
    
    public Animator animator;
    public Animator carrotAnim;
    public Animator beetAnim;
    public Animator spAnim;
    public GameObject untilled;
    public GameObject tilled;
    public GameObject seeds;
    public GameObject carrot;
    public GameObject beet;
    public GameObject sweetpotato;
    public Material tilledMat;
    public Material wateredMat;

    /// <summary>
    /// The wall-clock moment the crop finishes, set on the first watered frame.
    /// </summary>
    DateTime growTimer;

    public float timeToGrow = 5f;
    bool growing = false;

    public int plotIndex;

    public bool sellZone;
    public bool hasSeed = false;
    public int seedType;
    MeshRenderer mesh;

    // Start is called before the first frame update
    void Start()
    {
        
        seeds.SetActive(false);
        tilled.SetActive(false);
        untilled.SetActive(false);
        // The tilled object's renderer, whose material switches between the tilled and watered
        // looks.
        mesh = tilled.GetComponent<MeshRenderer>();

        if(sellZone == false)
        {
            stage = Stage.untilled;
        }
    }

    // Update is called once per frame
    void Update()
    {
        HandlePlot();
    }

    void HandlePlot()
    {
        switch (stage)
        {
            case Stage.untilled:
                seeds.SetActive(false);
                tilled.SetActive(false);
                untilled.SetActive(true);
                carrot.SetActive(false);
                beet.SetActive(false);
                sweetpotato.SetActive(false);
                break;
            case Stage.tilled:
                seeds.SetActive(false);
                tilled.SetActive(true);
                mesh.material = tilledMat;
                untilled.SetActive(false);
                carrot.SetActive(false);
                beet.SetActive(false);
                sweetpotato.SetActive(false);
                break;
            case Stage.seeded:
                animator.Play("Seed");
                seeds.SetActive(true);
                tilled.SetActive(true);
                mesh.material = tilledMat;
                untilled.SetActive(false);
                break;
            case Stage.watered:
                seeds.SetActive(true);
                tilled.SetActive(true);
                mesh.material = wateredMat;
                untilled.SetActive(false);
                GrowTimer();
                break;
            // Grown only hides the seeds; the crop shown by GrowTimer stays visible. Sell and any
            // other value change nothing.
            case Stage.grown:
                seeds.SetActive(false);
                break;
            default:
                break;

        }
    }

    public void SetPlot(int state, int SeedType)
    {
        stage = (Stage)state;
        // Only seeded records a seed type. Untilled and tilled clear it, and later stages keep the
        // type already stored.
        if (stage == Stage.seeded)
        {
            hasSeed = true;
            seedType = SeedType;
        }
        if (stage == Stage.untilled || stage == Stage.tilled)
        {
            hasSeed = false;
            seedType = 0;
        }
        
    }

    void GrowTimer()
    {
        if(growing == false)
        {
            animator.Play("Seed_Animation");
            // Uses DateTime.Now rather than game time, so Time.timeScale has no effect. With
            // timeToGrow at 5, the crop appears 5 seconds after the first watered frame.
            growTimer = DateTime.Now.AddSeconds(timeToGrow);
            growing = true;
        }
        
        if(DateTime.Now >= growTimer)
        {
            stage = Stage.grown;
            // Reset so the next watering starts a fresh timer.
            growing = false;
            if(seedType == 1)
            {
                carrot.SetActive(true);
                carrotAnim.Play("Crop_Grow");
                animator.StopPlayback();
            }
            if (seedType == 2)
            {
                beet.SetActive(true);
                beetAnim.Play("Crop_Grow");
                animator.StopPlayback();
            }
            if (seedType == 3)
            {
                sweetpotato.SetActive(true);
                spAnim.Play("Crop_Grow");
                animator.StopPlayback();
            }
        }
        
    }
}
