using UnityEngine;

public class AnimatedTextureUV:MonoBehaviour
{
	public int uvAnimationTileX = 24; //Here you can place the number of columns of your sheet
	public int uvAnimationTileY = 1; //Here you can place the number of rows of your sheet
	public float framesPerSecond = 10f; //Here you can place the speed of your animation
	
	void Update() 
	{
		int index = (int)(Time.time*framesPerSecond);
		index = index % (uvAnimationTileX*uvAnimationTileY);
		
		Vector2 size = new Vector2 (1f/uvAnimationTileX,1f/uvAnimationTileY);
		
		int indyColoumn = index % uvAnimationTileX;
		int indyRow = index / uvAnimationTileX;
		// UV origin is bottom-left, so row 0 is the top strip: on a 24x2 sheet row 0 gets y offset
		// 0.5 and row 1 gets 0.
		var offset = new Vector2 (indyColoumn*size.x, 1.0f - size.y-indyRow*size.y);
		
		this.GetComponent<Renderer>().material.SetTextureOffset ("_MainTex",offset);
		this.GetComponent<Renderer>().material.SetTextureScale ("_MainTex",size);
	}
}
