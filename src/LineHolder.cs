/*
 * After 0.6 seconds, moves every point of the line to this object's y and z, keeping each point's
 * x.
 */
using UnityEngine;

public class LineHolder : MonoBehaviour
{
	public LineRenderer line;

	void Start()
	{
		Invoke ("SetLineZPos" , 0.6f);
	}
	void SetLineZPos()
	{
		for (int i = 0; i < line.positionCount; i++) {
			line.SetPosition(i , new Vector3(line.GetPosition(i).x , transform.position.y , transform.position.z));
		}
	}
}
