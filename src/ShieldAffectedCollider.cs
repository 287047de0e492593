/*
 * Passes a shield hit up to the parent: when a player-tagged collider enters while the shield is
 * on, it plays the shield effect and sends KilledByShield with the player's position.
 */
using UnityEngine;

public class ShieldAffectedCollider : MonoBehaviour 
{
	private void OnTriggerEnter(Collider other)
	{
		if(other.tag == "Player")
		{
			Player player = other.gameObject.GetComponent<Player>();
			
			// Se escudo estiver ON, envia sinal de que fui "destruído" (na verdade, mandamos pra o pai e ele gerencia)
			if(GameManager.IsShieldOn)
			{
				if(GameManager.FX_ShieldDamage != null)
				{
					GameManager.FX_ShieldDamage.PlayFX();
				}
				transform.parent.SendMessage("KilledByShield", other.transform.position);
			}
		}
	}
}
