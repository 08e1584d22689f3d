using UnityEngine;

public class AnimatedTextureUV_frame:MonoBehaviour
{
	public int uvAnimationTileX = 24; 		//Here you can place the number of columns of your sheet
	public int uvAnimationTileY = 1; 		//Here you can place the number of rows of your sheet
	public float frame = 1f; 				//Here you can place the frame to show, starting at 1
	
	void Update() 
	{
		// frame counts from 1, so frame 1 shows tile 0. Larger values wrap: on a 24x1 sheet frame
		// 25 shows tile 0 again.
		int index = (int)(frame-1);
		index = index % (uvAnimationTileX*uvAnimationTileY);
		
		Vector2 size = new Vector2 (1f/uvAnimationTileX,1f/uvAnimationTileY);
		
		int indyColoumn = index % uvAnimationTileX;
		int indyRow = index / uvAnimationTileX;
		Vector2 offset = new Vector2 (indyColoumn*size.x, 1.0f-indyRow*size.y-size.y);
		
		this.GetComponent<Renderer>().material.SetTextureOffset ("_MainTex",offset);
		this.GetComponent<Renderer>().material.SetTextureScale ("_MainTex",size);
	}
}
