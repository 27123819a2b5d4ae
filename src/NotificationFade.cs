/*
 * Once InvokeFade's delay ends, Update lowers the alpha of every child GUIText font material and
 * of the first child GUITexture each frame, and the object is destroyed 3 / fadeSpeed seconds
 * after fading begins.
 */
using System.Collections;
using UnityEngine;

[System.Serializable]
public class NotificationFade : MonoBehaviour
{
    private bool fadeOut = false;
    private Color targetColor = new Color(0, 0, 0, 0);
    private float fadeSpeed = 0;

    /// <summary>
    /// Fades out in Update.
    /// </summary>
    public virtual void Update()
    {
        if (fadeOut)
        {
            foreach (GUIText text in GetComponentsInChildren(typeof(GUIText)))
            {
                // Moving a fixed fraction toward zero each frame gives exponential decay: speed 3
                // at 60 fps removes 5% of the remaining alpha per frame.
                float alpha = Mathf.Lerp(text.font.material.color.a, 0, fadeSpeed * Time.deltaTime);
                var color = text.font.material.color;
                color.a = alpha;
                text.font.material.color = color;
            }
            GUITexture texture = (GUITexture)GetComponentInChildren(typeof(GUITexture));
            float newAlpha = Mathf.Lerp(texture.color.a, 0, fadeSpeed * Time.deltaTime);
            var textureColor = texture.color;
            textureColor.a = newAlpha;
            texture.color = textureColor;
        }
    }

    /// <summary>
    /// Fades the background out after delay, then destroys the object.
    /// </summary>
    /// <param name='delay'>
    /// Delay.
    /// </param>
    public virtual IEnumerator InvokeFade(float delay, float fadeSpeed)
    {
        yield return new WaitForSeconds(delay);
        this.fadeSpeed = fadeSpeed;
        fadeOut = true;

        // With fadeSpeed 3 the object is destroyed one second after fading starts.
        Destroy(gameObject, 3.0f / fadeSpeed);
    }
}
