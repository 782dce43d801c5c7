/*
 * Drives scene changes for the whole game and keeps one instance of itself and of the sound
 * manager across scene loads. Awake settles which instance survives, Start creates the pad reader
 * and resets the work and save data, and each Update first polls the pad. Scene scripts request a
 * scene by calling SetGameFlow. The next Update then loads that scene once and parks the flow in
 * WAIT until another request comes.
 */
using UnityEngine;

public class Main : MonoBehaviour
{
	public PadInfo	Pad;
	public GameObject SoundPref;	//サウンドマネージャのプレハブ参照
	public SoundMan Snd;	//生成したプレハブを数珠繋ぎにする
	
	public Work Wk = new Work();
    public enum FLOW
    {
        LOGO,
        OPMOVIE,
        TITLE,
        MAIN_MENU,
        OPTION,
        ADV,
        GAME,
        CG,
        STAFF,
        SAVE,
        WAIT,
    }
    /// <summary>
    /// Holds a FLOW value as an int. It defaults to 0, which is LOGO, so the first Update loads the
    /// Logo scene without any request.
    /// </summary>
    int Flow;

	void Awake()
	{
		//サウンドマネジャー生成チェック
		Snd = FindObjectOfType(typeof(SoundMan)) as SoundMan;
		
		// An existing SoundMan means setup has already run, so this copy removes itself and only
		// one flow driver and one sound manager stay alive.
		if(Snd != null )
		{
			//すでにサウンドマネージャが存在してたら、自らを消して速やかに退散する
			Destroy(this.gameObject);
		}
		else
		{
			//サウンド生成
			GameObject sndman = Instantiate(SoundPref) as GameObject;
			//生成したプレハブのコード参照
			Snd = sndman.GetComponent<SoundMan>();
			//これまた別のオブジェクトに対してDestroyしないよう定義しなければならないんだなあ
			DontDestroyOnLoad(this);
			//上のと一緒
			DontDestroyOnLoad(sndman);
		}
	}

    void Start()
	{
		Pad = new PadInfo();
		Wk.InitWork();
		Wk.InitSaveWork();
    }

    void Update()
	{
		// The pad is sampled before the switch so that scene scripts reading Sys.Pad see this
		// frame's input. Pad exists here because Unity runs Start before the first Update.
		Pad.Server();
		
        switch (Flow)
        {
            // Each case loads its scene, releases unreferenced assets, runs a collection and then
            // sets WAIT so the load is issued only once. For example, OpMovie's
            // SetGameFlow((int)FLOW.TITLE) loads Title on the next Update.
            case (int)FLOW.LOGO:
                Application.LoadLevel("Logo");
                Resources.UnloadUnusedAssets();
                System.GC.Collect();
                Flow = (int)FLOW.WAIT;
                break;
            case (int)FLOW.OPMOVIE:
                Application.LoadLevel("OpMovie");
                Resources.UnloadUnusedAssets();
                System.GC.Collect();
                Flow = (int)FLOW.WAIT;
                break;
            case (int)FLOW.TITLE:
                Application.LoadLevel("Title");
                Resources.UnloadUnusedAssets();
                System.GC.Collect();
                Flow = (int)FLOW.WAIT;
                break;
            case (int)FLOW.MAIN_MENU:
				Application.LoadLevel("MainMenu");
                Resources.UnloadUnusedAssets();
                System.GC.Collect();
                Flow = (int)FLOW.WAIT;
                break;
            case (int)FLOW.OPTION:
				Application.LoadLevel("Option");
                Resources.UnloadUnusedAssets();
                System.GC.Collect();
                Flow = (int)FLOW.WAIT;
                break;
            case (int)FLOW.ADV:
				Application.LoadLevel("Adv");
                Resources.UnloadUnusedAssets();
                System.GC.Collect();
                Flow = (int)FLOW.WAIT;
                break;
            case (int)FLOW.GAME:
				Application.LoadLevel("GameMain");
                Resources.UnloadUnusedAssets();
                System.GC.Collect();
                Flow = (int)FLOW.WAIT;
                break;
			case (int)FLOW.CG:
				Application.LoadLevel("Cg");
                Resources.UnloadUnusedAssets();
                System.GC.Collect();
                Flow = (int)FLOW.WAIT;
                break;
            case (int)FLOW.STAFF:
                Application.LoadLevel("Staff");
                Resources.UnloadUnusedAssets();
                System.GC.Collect();
                Flow = (int)FLOW.WAIT;
                break;
			case (int)FLOW.SAVE:
				Application.LoadLevel("Save");
                Resources.UnloadUnusedAssets();
                System.GC.Collect();
                Flow = (int)FLOW.WAIT;
				break;
            case (int)FLOW.WAIT:
                //何もしない
                break;

        }
    }
    /// <summary>
    /// Callers cast FLOW values to int. A value outside FLOW matches no case and leaves the flow
    /// idle until it is set again.
    /// </summary>
    public void SetGameFlow(int flow) { Flow = flow; }

	//トロフィー関連
	public bool CheckSaveLoadDialogActive() {return false;}
	public void UnlockTrophy(int no){}
	
	//NPプラグイン関連
	public void InitNP(){}
	
	void OnGUI()
	{
	}
}
