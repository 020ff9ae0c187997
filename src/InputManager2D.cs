using UnityEngine;
using ControlFreak2;

public class InputManager2D : MonoBehaviour
{
	public bool inputXAxisRight;
	public bool inputXAxisLeft;
	public bool inputYAxisUp;
	public bool inputYAxisDown;

	private Character2D character;

	void Start()
	{
		character = GetComponent<Character2D>();
	}

	void Update()
	{
		var input = new Vector2(CF2Input.GetAxis("Horizontal"), CF2Input.GetAxis("Vertical"));

		inputXAxisRight = input.x > 0;
		inputXAxisLeft = input.x < 0;
		inputYAxisUp = input.y > 0;
		inputYAxisDown = input.y < 0;

		character.SetInput(input);
	}
}
