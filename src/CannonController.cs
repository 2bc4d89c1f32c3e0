/*
 * Keeps one live cannon instance and swaps it by name, using prefabs from GameSettings. LoadData
 * must come first, because SwitchCannon writes the chosen name into the save and loads the new
 * cannon's data from it. Each switch destroys the old instance, builds the new one and hands it to
 * the upgrade dialog, which refreshes its display. The remaining methods forward input to the
 * current cannon.
 */
using UnityEngine;

public class CannonController : MonoBehaviour {

	public const string DEFAULT_CANNON = "Default";
	public const string BIG_CANNON = "Big";
	public const string GATLING_CANNON = "Gatling";
	public const string MULTI_CANNON = "Multi";
	
	private GameSave m_save;
	private BaseCannon m_cannon;
	private GameSettings m_settings;
	private CannonUpgradeDialog m_cannonUpgrades;
	
	private void Awake() {
		m_settings = gameObject.GetComponent<GameSettings>();
		m_cannonUpgrades = GameObject.Find("CannonUpgrades").GetComponent<CannonUpgradeDialog>();
	}
	
	public void LoadData(GameSave save) {
		m_save = save;
		SwitchCannon(m_save.CannonName);
	}
	
	public void SwitchCannon(string newCannon) {
		
		// Asking for the cannon already in use does nothing, so repeat clicks do not rebuild it.
		if(m_cannon == null || newCannon != m_cannon.m_name) {
			GameSettings.CannonSettings set = m_settings.GetCannon(newCannon);
			if(set == null) {
				Debug.Log("could not find cannon with name " + newCannon + ".  reverting to default");
				newCannon = DEFAULT_CANNON;
				set = m_settings.GetCannon(newCannon);
			}
			if(m_cannon != null) {
				Destroy(m_cannon.gameObject);
			}
			// The resolved name is stored, so an unknown saved name is replaced by Default.
			m_save.CannonName = newCannon;
			GameObject go = (GameObject)Instantiate(set.prefab);
			m_cannon = go.GetComponent<BaseCannon>();
			m_cannon.m_name = newCannon;
			m_cannon.LoadData(m_save);
			m_cannonUpgrades.SetCannon(m_cannon);
		}
	}
	
	public bool HasCannon(string cannonType) {
		// A cannon counts as owned when the save holds an entry for it.
		return m_save.GetCannonSave(cannonType) != null;
	}
	
	public void Reset() {
		if(m_cannon != null) {
			m_cannon.Reset ();
		}
	}
	
	public void ChangeAngle() {
		if(UIProgressBar.current != null) {
			// The first time the aim slider leaves 0.5, a persistent flag is set and the aim arrow
			// is hidden. Later moves skip this.
			if(UIProgressBar.current.value != 0.5f && !m_save.HasSeenFlag("Cannon_Aim_Used")) {
				m_save.SetSeenFlag("Cannon_Aim_Used", true);
				(Utils.SafeGetComponent<GameUI>("GameScripts")).m_aimArrow.SetActive(false);
			}
			m_cannon.ChangeAngle(UIProgressBar.current.value );
		}
	}

	public Vector3 GetCannonPos() {
		
		return m_cannon.transform.position;
	}
	
	public void FireSpecialAmmo(string type) {
		GameSettings.SpecialSettings set = m_settings.GetSpecialAmmoType(type);
		m_cannon.SpawnManual (set.specialProjectile);
	}
	
	public void UpdateAimAssist() {
		if(m_cannon) {
			m_cannon.UpdateTrajectory();
		}
	}
	public void ToggleWavesOfWrath(bool enabled = false) {
		m_cannon.ToggleWavesOfWrath (enabled);
	}
}
