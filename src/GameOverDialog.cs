using UnityEngine;
using Facebook.MiniJSON;

public class GameOverDialog : Dialog
{
	protected GameController m_gameController;
    
    // Called by button child objects
    public void OnFacebookClicked()
    {
    }

    public void OnTwitterClicked()
    {
    }
    
    // Called by button child objects
    public void OnContinueClicked()
    {
        m_gameController.OnContinue();
		Hide();
    }
    
    protected override void Awake()
    {
        m_gameController = GameObject.Find("GameScripts").GetComponent<GameController>();
        
		// We define whether we show the close button or not here.
        m_showCloseButton = false;
        
        base.Awake();
    }
    
    void Start ()
    {
    }
    
    // Update is called once per frame
    void Update ()
	{
    }
}
