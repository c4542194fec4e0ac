/*
 * Adds a LineRenderer when the scene starts, giving it an additive particle material, a colour
 * gradient from c1 to c2 and a constant width. Every frame, it moves the line's points along a
 * sine wave that scrolls over time. CustomLineVertex groups a position, colour and width for one
 * vertex.
 */
using Assets.Script.Utilities;
using UnityEngine;

public class Test_LineRenderer : MonoBehaviour
{
    public Color c1 = Color.yellow;
    public Color c2 = Color.red;
    public int lengthOfLineRenderer = 20;
    public float width = 0.1f;

    void Start()
    {
        LineRenderer lineRenderer = gameObject.AddComponent<LineRenderer>();
        lineRenderer.material = new Material(Shader.Find("Particles/Additive"));
        lineRenderer.SetColors(c1, c2);
        lineRenderer.SetWidth(width, width);
        // The vertex count is fixed here, so the loop in Update must stay within
        // lengthOfLineRenderer points.
        lineRenderer.SetVertexCount(lengthOfLineRenderer);
    }

    void Update()
    {
        LineRenderer lineRenderer = GetComponent<LineRenderer>();
        for (int i = 0; i < lengthOfLineRenderer; i++)
        {
            // Points are spaced 0.5 apart on x, so 20 points span x from 0 to 9.5. Adding
            // Time.time to i shifts the sine phase and makes the wave move.
            Vector3 pos = new Vector3(i * 0.5f, Mathf.Sin(i + Time.time), 0.0f);
            lineRenderer.SetPosition(i, pos);
        }
    }
}

public class CustomLineVertex
{
    public Vector3 position = Vector3.zero;
    public Color color = Color.white;
    public float width = 1.0f;
}
