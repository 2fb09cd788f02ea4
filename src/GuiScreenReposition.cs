using UnityEngine;

public class GuiScreenReposition : MonoBehaviour 
{
	public enum eRelativePoint{CENTER, TOP_LEFT, TOP_MIDDLE, TOP_RIGHT, MIDDLE_RIGHT, BOTTOM_RIGHT, BOTTOM_MIDDLE, BOTTOM_LEFT, MIDDLE_LEFT}

	private Camera guiRenderCamera;

	// The half the screen height, just calculatad once
	private float halfScrHeight;
	
	// The half the screen width, just calculated once
	private float halfScrWidth;

	// The offsets determined from the most left, right top bottom position of the object
	// images. This sets the offset from the edge of the screen to be reckoned with
	// Ex: if you want to place an image in the bottom left corner, then the renderer is not
	// visible! So we need to use the textureOffset to exactly display the images at its most
	// corner
	private float textureOffsetX = 0;
	private float textureOffsetY = 0;

	public eRelativePoint relativePoint = eRelativePoint.CENTER;

    // This indicates that the seeting should ignore the offset!
    public bool ignoreOffset = false;
	
	public bool isRelativeToScreen = true;
	public Vector3 screenRelativePosition = Vector3.zero;

	public bool setPositionAtStart = true;
	
	// Use this for initialization
	void Awake () 
    {
		// Must run before orthographicSize is read below. Awake order across objects is not fixed,
		// so the rescale is forced here.
		GuiCameraRescale.Instance.Rescale();

		// orthographicSize is half the visible height, and the width follows from aspect. Example:
		// size 432 and aspect 1.333 give halfScrWidth 576. Both values are cached once, so later
		// resolution changes are not seen.
		guiRenderCamera = UIManager.instance.rayCamera;
		
		// Half the screen height
        halfScrHeight = guiRenderCamera.orthographicSize;
		
		// Half the screen width
        halfScrWidth = halfScrHeight * guiRenderCamera.aspect;

		
		// Placing the element in Awake means GuiHideController.Start reads the final position as
		// its show position.
		Reposition();
	}
	
	// Use this for initialization
	void Start () 
    {

	}
	
	// Update is called once per frame
	void Update () 
    {
	}

    /// This function repositions the GUI element to the specified (absolute or screen relative)
    /// position.
	public void Reposition()
	{
	    // We have to ignore the offsett, caused by empty parent Sprite's
	    if (!ignoreOffset)
	        SetOffsets();
	
		// When false, the element stays where it is, but GetPosition still supplies its show and
		// hide positions.
		if(setPositionAtStart == true)
		{	 
			transform.position = GetPosition();
		}
	}

	/// <summary>
	/// Must run before GetPosition, which reads the offsets. With ignoreOffset they stay 0 and the
	/// element's centre sits on the screen edge.
	/// </summary>
	void SetOffsets()
    {
        //Get all containing sprites
        SpriteRoot[] sRoots = GetComponentsInChildren<SpriteRoot>(true);

        //Find the largest values for width and height
        foreach (SpriteRoot sRoot in sRoots)
        {
            // Inactive children count too. The largest child sprite sets the offset, which is
            // halved so the element's edge meets the screen edge. Example: a 200 x 100 sprite
            // gives offsets 100 and 50.
            textureOffsetX = Mathf.Max( textureOffsetX, sRoot.width );
            textureOffsetY = Mathf.Max( textureOffsetY, sRoot.height );
        }
	    
        //Divide by two
        textureOffsetX /= 2;
        textureOffsetY /= 2;
	}
	
	// Calculates the position given a relative point (top left middle, center, bottum right, etc)
    // and a relative screen depth in world units (!)
	public Vector3 GetPosition()
	{
		float x = 0;
		float y = 0;
		float z = 0;
		
		if(isRelativeToScreen == false)
		{
			// When not screen-relative, the current position is returned unchanged.
			return transform.position;
		}

		// x and y are measured from the camera position, z from this object's current z.
		switch(relativePoint)
		{
			case eRelativePoint.CENTER:
				
				x = guiRenderCamera.transform.position.x + screenRelativePosition.x;
				y = guiRenderCamera.transform.position.y + screenRelativePosition.y;
               	z = transform.position.z + screenRelativePosition.z;
				
				break;
				
			case eRelativePoint.TOP_LEFT:
				
				// Example: camera at the origin, halfScrWidth 576, halfScrHeight 432 and offsets
				// 100 and 50 give (-476, 382) before screenRelativePosition.
				x = guiRenderCamera.transform.position.x + screenRelativePosition.x - halfScrWidth + textureOffsetX;
				y = guiRenderCamera.transform.position.y + screenRelativePosition.y + halfScrHeight - textureOffsetY;
               	z = transform.position.z + screenRelativePosition.z;
				
				break;
				
			case eRelativePoint.TOP_MIDDLE:
				
				x = guiRenderCamera.transform.position.x + screenRelativePosition.x;
				y = guiRenderCamera.transform.position.y + screenRelativePosition.y + halfScrHeight - textureOffsetY;	
               	z = transform.position.z + screenRelativePosition.z;
				
				break;
				
			case eRelativePoint.TOP_RIGHT:
				
				x = guiRenderCamera.transform.position.x + screenRelativePosition.x + halfScrWidth - textureOffsetX;
				y = guiRenderCamera.transform.position.y + screenRelativePosition.y  + halfScrHeight - textureOffsetY;	
               	z = transform.position.z + screenRelativePosition.z;
				
				break;
				
			case eRelativePoint.MIDDLE_RIGHT:
				
				x = guiRenderCamera.transform.position.x + screenRelativePosition.x + halfScrWidth - textureOffsetX;
              	y = guiRenderCamera.transform.position.y + screenRelativePosition.y;	
               	z = transform.position.z + screenRelativePosition.z;				

				break;

			case eRelativePoint.BOTTOM_RIGHT:
				
				x = guiRenderCamera.transform.position.x + screenRelativePosition.x + halfScrWidth - textureOffsetX;
              	y = guiRenderCamera.transform.position.y + screenRelativePosition.y - halfScrHeight + textureOffsetY;	
               	z = transform.position.z + screenRelativePosition.z;				
				
				break;

			case eRelativePoint.BOTTOM_MIDDLE:
				
				x = guiRenderCamera.transform.position.x + screenRelativePosition.x;
				y = guiRenderCamera.transform.position.y + screenRelativePosition.y - halfScrHeight + textureOffsetY;
               	z = transform.position.z + screenRelativePosition.z;				
				
				break;
				
			case eRelativePoint.BOTTOM_LEFT:
				
				x = guiRenderCamera.transform.position.x + screenRelativePosition.x - halfScrWidth + textureOffsetX;
				y = guiRenderCamera.transform.position.y + screenRelativePosition.y - halfScrHeight + textureOffsetY;	
               	z = transform.position.z + screenRelativePosition.z;
				
				break;

			case eRelativePoint.MIDDLE_LEFT:
				
				x = guiRenderCamera.transform.position.x + screenRelativePosition.x - halfScrWidth + textureOffsetX;
				y = guiRenderCamera.transform.position.y + screenRelativePosition.y;	
				z = transform.position.z + screenRelativePosition.z;

				break;
		}
		
		return new Vector3(x, y, z);
	}

	// Calculates the hiding position given the hide direction
	public Vector3 GetHidePosition(GuiHideController.eHideDirection hideDirection)
	{
		float x = 0;
		float y = 0;
		float z = 0;
		
		GuiHideController.eHideDirection direction = hideDirection;
		
		Vector3 startPos = transform.position;

		if(setPositionAtStart == false)
		{
			// The transform may not be at its target yet, so the computed position is used
			// instead.
			startPos = GetPosition();
		}

		// The closest side or corner is judged from startPos relative to the camera.
		if(direction == GuiHideController.eHideDirection.CLOSEST_RECTSIDE)
		{
			direction = GetClosestRectSide(startPos);
		}
		else if(direction == GuiHideController.eHideDirection.CLOSEST_CORNER)
		{
			direction = GetClosestCorner(startPos);
		}
		
		if(isRelativeToScreen == false)
		{
			// This branch ignores direction. It pushes the element outward from the world origin
			// by half a screen on both axes. Mathf.Sign returns 1 for 0, so an element at 0 goes
			// right and up.
			float signX = Mathf.Sign(transform.position.x);
			float signY = Mathf.Sign(transform.position.y);

			x = (halfScrWidth + Mathf.Abs(transform.position.x)) * signX;
			y = (halfScrHeight + Mathf.Abs(transform.position.y)) * signY;
            z = transform.position.z;
			
			return new Vector3(x, y, z);
		}
		else
		{			
			// NONE matches no case and leaves the hide position at (0, 0, 0).
			switch(direction)
			{
				case GuiHideController.eHideDirection.TOP_LEFT:
					
					// Half the sprite size plus 1 unit past the screen edge keeps the element
					// fully out of view. Example: camera x 0, offset 100 and halfScrWidth 576 give
					// x -677.
					x = guiRenderCamera.transform.position.x - textureOffsetX - halfScrWidth - 1.0f;
					y = guiRenderCamera.transform.position.y + textureOffsetY + halfScrHeight + 1.0f;
					z = startPos.z;

					break;
				
				case GuiHideController.eHideDirection.TOP:
				
					x = startPos.x; // Only the horizontal position is relevant
					y = guiRenderCamera.transform.position.y + textureOffsetY + halfScrHeight + 1.0f;
					z = startPos.z;
									  
					break;
				
				case GuiHideController.eHideDirection.TOP_RIGHT:
					
					x = guiRenderCamera.transform.position.x + textureOffsetX + halfScrWidth + 1.0f;
					y = guiRenderCamera.transform.position.y + textureOffsetY + halfScrHeight + 1.0f;	
                	z = startPos.z;										  
										  
					break;
					
				case GuiHideController.eHideDirection.RIGHT:
					
					x = guiRenderCamera.transform.position.x + textureOffsetX + halfScrWidth + 1.0f;
					y = startPos.y;					
                	z = startPos.z;										  
					
					break;

				case GuiHideController.eHideDirection.BOTTOM_RIGHT:
					
					x = guiRenderCamera.transform.position.x + textureOffsetX + halfScrWidth + 1.0f;
					y = guiRenderCamera.transform.position.y - textureOffsetY - halfScrHeight - 1.0f;	
                	z = startPos.z;										  
					
					break;

				case GuiHideController.eHideDirection.BOTTOM:
				
					x = startPos.x; // Only the horizontal position is relevant
			
					y = guiRenderCamera.transform.position.y - textureOffsetY - halfScrHeight - 1.0f;
                	z = startPos.z;															  
													  
					break;

				case GuiHideController.eHideDirection.BOTTOM_LEFT:
					
					x = guiRenderCamera.transform.position.x - textureOffsetX - halfScrWidth - 1.0f;
					y = guiRenderCamera.transform.position.y - textureOffsetY - halfScrHeight - 1.0f;	
                	z = startPos.z;											  
					
					break;

				case GuiHideController.eHideDirection.LEFT:
				
					x = guiRenderCamera.transform.position.x - textureOffsetX - halfScrWidth - 1.0f; 
					y = startPos.y;
                	z = startPos.z;
					
					break;
			}
		}
		
		return new Vector3(x, y, z);
	}

	public GuiHideController.eHideDirection GetClosestRectSide(Vector3 position)
	{
		// X and Y distance to screen center
		float xDist = position.x - guiRenderCamera.transform.position.x;
		float yDist = position.y - guiRenderCamera.transform.position.y;

		float xSign = Mathf.Sign(xDist);
		float ySign = Mathf.Sign(yDist);

		float xDistAbs = Mathf.Abs(xDist);
		float yDistAbs = Mathf.Abs(yDist);
		 
		// Ties go to the horizontal sides. Mathf.Sign(0) is 1, so an element at the exact centre
		// hides RIGHT.
		if(xDistAbs >= yDistAbs)
		{
			if(xSign > 0)
			{
				return GuiHideController.eHideDirection.RIGHT;
			}
			else
			{
				return GuiHideController.eHideDirection.LEFT;
			}
		}
		else
		{
			if(ySign > 0)
			{
				return GuiHideController.eHideDirection.TOP;
			}
			else
			{
				return GuiHideController.eHideDirection.BOTTOM;
			}
		}
	}
	
	public GuiHideController.eHideDirection GetClosestCorner(Vector3 position)
	{
		// X and Y distance to screen center
		float xDist = position.x - guiRenderCamera.transform.position.x;
		float yDist = position.y - guiRenderCamera.transform.position.y;

		// The comparisons are strict, so a position exactly on an axis counts as left or bottom,
		// and the centre gives BOTTOM_LEFT.
		if(xDist > 0)
		{
			if(yDist > 0)
			{
				return GuiHideController.eHideDirection.TOP_RIGHT;
			}
			else
			{
				return GuiHideController.eHideDirection.BOTTOM_RIGHT;
			}
		}
		else
		{
			if(yDist > 0)
			{
				return GuiHideController.eHideDirection.TOP_LEFT;
			}
			else
			{
				return GuiHideController.eHideDirection.BOTTOM_LEFT;
			}
		}
	}
}
