using UnityEngine;

public class GameManager : MonoBehaviour
{
	public static GameManager instance;

	public Character2D player;
	public int score;
	public bool isPaused;
	public bool gameOver;

	void Awake()
	{
		instance = this;
	}

	void Update()
	{
		if (player.currentState == CharacterStates.Death)
		{
			gameOver = true;
		}
	}

	public void CreditPickUp(PickUp pickUp)
	{
		score++;
		pickUp.PlayAnimation();
	}

	public void TogglePause()
	{
		isPaused = !isPaused;

		foreach (var character in FindObjectsOfType<Character2D>())
		{
			character.TogglePause();
		}
	}
}
