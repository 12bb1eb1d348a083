using UnityEngine;

/// <summary>
/// Keeps the view's horizontal half-width at the given size whatever the screen shape, and works
/// out the vertical half-height from it.
/// </summary>
[ExecuteInEditMode]
public class WidthProjectionCamera : MonoBehaviour
{
    private Camera camera;

    private float orthoSize;
    private Matrix4x4 projectionMatrix;

    public void Reset(float orthoSize)
    {
        // For example, an aspect of 2 with a size of 5 gives a half-height of 2.5 and a half-width
        // of 5; an aspect of 0.5 gives a half-height of 10.
        this.orthoSize = orthoSize / camera.aspect;
        projectionMatrix = Matrix4x4.Ortho(-orthoSize, orthoSize, -this.orthoSize, this.orthoSize, camera.nearClipPlane, camera.farClipPlane);
    }

    public void ApplyProjectionMatrix()
    {
        camera.projectionMatrix = projectionMatrix;
    }

    public float GetOrthoSize()
    {
        return orthoSize;
    }

    public Matrix4x4 GetProjectionMatrix()
    {
        return projectionMatrix;
    }

    // Use this for initialization
    void Start()
    {
        // The camera must be fetched before Reset runs, because Reset reads its aspect and clip
        // planes.
        camera = GetComponent<Camera>();
        Reset(camera.orthographicSize);
        ApplyProjectionMatrix();
    }

    public Rect GetFrustum()
    {
        float npHeight = GetOrthoSize();
        Vector2 npSize = new Vector2(npHeight * camera.aspect, npHeight);
        Vector2 npPosStart = transform.position;

        // The rectangle is centred on the camera position, spanning twice the half-extents each
        // way.
        return new Rect(npPosStart - npSize, npSize * 2);
    }
}
