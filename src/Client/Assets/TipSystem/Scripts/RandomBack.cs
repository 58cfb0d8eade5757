/*
 * Cycles background images and tip texts on a screen by cross-fading a front layer and a back
 * layer. Each pair draws its next value from a shuffled queue that is refilled once empty. Every 7
 * seconds the back image becomes the front and a new back is drawn, fading in over 2 seconds. Tips
 * do the same every 6 seconds with a half-second fade.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class RandomBack : MonoBehaviour
{
    [Header("Sprite")]
    [SerializeField] private Image imageFront;
    [SerializeField] private Image imageBack;
    [SerializeField] private Sprite[] sprites;
    
    [Header("Tip")]
    [SerializeField] private TMP_Text textFront;
    [SerializeField] private TMP_Text textBack;
    [SerializeField] private string[] tips;
    
    
    /// <summary>
    /// Both queues start empty, so the first Get call shuffles.
    /// </summary>
    private Queue<Sprite> spriteQueue = new Queue<Sprite>();
    private Queue<string> tipQueue = new Queue<string>();

    #region Sprite
    private const float CONVERT_SPRITE_TIME = 2.0F;
    private float spriteTime;
    private float spriteValue;
    #endregion
    #region Text
    private const float CONVERT_TEXT_TIME = 0.5F;
    private float textTime;
    private float textValue;
    #endregion

    private Sprite GetSprite()
    {
        if(spriteQueue.Count <= 0)
        {
            // 셔플.
            List<Sprite> tempList = new List<Sprite>();
            // The serialized sprites array is copied so its order stays unchanged, and 30 random
            // swaps then shuffle the copy.
            foreach(Sprite sprite in sprites)
            {
                tempList.Add(sprite);
            }

            for(int i = 0; i < 30; i++)
            {
                int index1 = Random.Range(0, sprites.Length);
                int index2 = Random.Range(0, sprites.Length);

                Sprite temp = tempList[index1];
                tempList[index1] = tempList[index2];
                tempList[index2] = temp;
            }

            // The queue is refilled only when empty, so the last item of one round and the first
            // of the next can be the same.
            spriteQueue = new Queue<Sprite>(tempList);
        }
        return spriteQueue.Dequeue();
    }
    private string GetTip()
    {
        if(tipQueue.Count <= 0)
        {
            // 셔플.
            for(int i = 0; i < 100; i++)
            {
                // Unlike sprites, tips are swapped 100 times in place, which reorders the
                // serialized array itself.
                int index1 = Random.Range(0, tips.Length);
                int index2 = Random.Range(0, tips.Length);

                string temp = tips[index1];
                tips[index1] = tips[index2];
                tips[index2] = temp;
            }

            tipQueue = new Queue<string>(tips);
        }

        return tipQueue.Dequeue();
    }

    private void Start()
    {
        // Two values each fill the front and back layers before any fading starts.
        imageFront.sprite = GetSprite();
        imageBack.sprite = GetSprite();
        textFront.text = GetTip();
        textBack.text = GetTip();
        
        spriteValue = 0;
        textValue = 0;
    }
    
    private void Update()
    {
        UpdateSprite();
        UpdateText();
    }
    private void UpdateSprite()
    {
        // spriteTime starts at 0, so the first swap happens after 7 seconds. At each swap the back
        // sprite moves to the front and spriteValue resets, so the new back fades in from zero.
        if(spriteTime >= 7)
        {
            spriteTime = 0;
            spriteValue = 0;

            imageFront.sprite = imageBack.sprite;
            imageBack.sprite = GetSprite();
        }
        spriteTime += Time.deltaTime;

        // Front alpha falls from 1 to 0 while back alpha rises from 0 to 1 over
        // CONVERT_SPRITE_TIME; at 0.5 s the front is 0.75 and the back 0.25. From the first frame,
        // the initial front fades to the initial back, which then stays fully visible until the
        // next swap.
        spriteValue = Mathf.Clamp(spriteValue + Time.deltaTime, 0, CONVERT_SPRITE_TIME);
        Color colorFront = new Color(1, 1, 1, (CONVERT_SPRITE_TIME - spriteValue) / CONVERT_SPRITE_TIME);
        Color colorBack = new Color(1, 1, 1, (spriteValue) / CONVERT_SPRITE_TIME);

        imageFront.color = colorFront;
        imageBack.color = colorBack;
    }
    private void UpdateText()
    {
        // Tips swap every 6 seconds, independent of the image timer.
        if(textTime >= 6)
        {
            textTime = 0;
            textValue = 0;

            textFront.text = textBack.text;
            textBack.text = GetTip();
        }
        textTime += Time.deltaTime;

        // Same cross-fade for tips over 0.5 s, so at 0.25 s both texts are at half alpha.
        textValue = Mathf.Clamp(textValue + Time.deltaTime, 0, CONVERT_TEXT_TIME);
        Color colorFront = new Color(1, 1, 1, (CONVERT_TEXT_TIME - textValue) / CONVERT_TEXT_TIME);
        Color colorBack = new Color(1, 1, 1, (textValue) / CONVERT_TEXT_TIME);

        textFront.color = colorFront;
        textBack.color = colorBack;
    }
}
