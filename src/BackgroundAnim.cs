/*
 * Plays a full-screen colour wipe from a point. Init grows a sprite until it covers the view, then
 * gives the camera its colour. InitReverse covers the view in the old colour, switches the camera
 * to the new colour at once and shrinks away. Either way the object destroys itself when the tween
 * ends.
 */
using UnityEngine;
using DG.Tweening;
public class BackgroundAnim : MonoBehaviour
{

	public SpriteRenderer sr;

    void Awake()
    {
        if(sr==null)
        {
            sr = this.GetComponent<SpriteRenderer>();
        }
        Reset();
        gm=FindObjectOfType<GameManager>();
    }

	private GameManager gm;
    void Reset()
    {
        sr.enabled = false;
        transform.localScale = Vector2.zero;
    }
	public void Init(Color c, Vector2 pos)
	{  
        Reset();
		transform.position=new Vector3(pos.x,pos.y,10);
        sr.enabled = true;
        sr.color = c;
        // The count includes this object, so the third live wipe waits 0.2 s and gets sorting
        // order -47, which draws it above the earlier ones.
        int count = FindObjectsOfType<BackgroundAnim>().Length;
        sr.sortingOrder = -50 + count;
        transform.DOScale(Vector2.one * GetSize()*2, Constants.backgroundAnimTime).SetDelay((count-1) * 0.1f)
        .SetEase(Ease.InQuad).OnStart(gm.PlaySound)
        .OnComplete(() =>
        {
            Camera.main.backgroundColor = c;
            GameObject.Destroy(this.gameObject);
        });
	}
	public void InitReverse(Color c, Vector2 pos)
	{
        Reset();
        transform.position = pos;
        sr.enabled = true;
        this.sr.color = Camera.main.backgroundColor;
        transform.localScale = Vector2.one * GetSize()*2;
        Camera.main.backgroundColor = c;
        int count = FindObjectsOfType<BackgroundAnim>().Length;
        sr.sortingOrder = -50 - count;
        transform.DOScale(0, Constants.backgroundAnimTime).SetDelay((count -1) * 0.1f)
        .SetEase(Ease.InQuad).OnStart(gm.PlaySound)
        .OnComplete(() => {
            GameObject.Destroy(this.gameObject);
        });
	}

    /// <summary>
    /// Returns the scale at which the sprite covers the whole orthographic view in both directions;
    /// for example, a 1x1 sprite, size 5 and a 9:16 screen give max(5.625, 10) = 10.
    /// </summary>
    float GetSize()
    {
        transform.localScale = new Vector3(1, 1, 1);
        float width = sr.sprite.bounds.size.x; // World units.
        float height = sr.sprite.bounds.size.y;

        float worldScreenHeight = Camera.main.orthographicSize * 2;
        float worldScreenWidth = worldScreenHeight / Screen.height * Screen.width;

        // Choose the largest to cover the screen.
        return Mathf.Max( worldScreenWidth / width, worldScreenHeight / height);
    }
}
