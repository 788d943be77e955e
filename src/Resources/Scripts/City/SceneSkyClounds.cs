/*
 * Drifts a cloud rightward: it starts at a random local position inside the three bound ranges,
 * moves by a random speed each physics step, and wraps to the left X bound with a new speed.
 */
using UnityEngine;

public class SceneSkyClounds : MonoBehaviour
{
    public Vector2 BoundsX = new Vector2(-700, 700);
    public Vector2 BoundsY = new Vector2(50, 320);
    public Vector2 BoundsZ = new Vector2(-50, 0);

    public Vector2 BoundsSpeed = new Vector2(.1f, .2f);

    private Vector3 _position;
    private float _speed;

    private void Awake()
    {
        this._position = new Vector3(
            Random.Range(BoundsX.x, BoundsX.y),
            Random.Range(BoundsY.x, BoundsY.y),
            Random.Range(BoundsZ.x, BoundsZ.y));

        this.transform.localPosition = this._position;

        RandomSpeed();
    }

    private void RandomSpeed()
    {
        this._speed = Random.Range(BoundsSpeed.x, BoundsSpeed.y);
    }

    private void FixedUpdate()
    {
        //云飘动
        _position.x += _speed;

        this.transform.localPosition = this._position;

        // The wrap is checked after the transform is set, so the cloud is drawn just past the
        // right bound for one step; e.g. 699.9 + 0.2 shows at 700.1, then resets to -700 and the
        // next step draws it at -700 plus the new speed.
        if (_position.x > BoundsX.y)
        {
            _position.x = BoundsX.x;
            RandomSpeed();
        }
    }
}
