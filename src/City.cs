/*
 * Keeps a pool of city segments in a row along local x and reuses them in turn. Start x and
 * spacing come from the editor positions of the first two segments. Place_City moves the next
 * pooled segment to count times spacing plus start x, then wraps the pool index while the count
 * keeps rising. ResetCity hides every segment and places the first two again.
 */
using UnityEngine;

public class City : MonoBehaviour
{


     public GameObject[] cityPart;
    public int curretnCityPartCount;
    public int cityPartIndex;

    float startX;
    float offSet;

    bool isPosInitilized;

    Vector3 initialPos = Vector3.zero;









    private void Awake()
    {
        // ResetCity checks the same flag, so setup happens once, whichever of the two runs first.
        if (!isPosInitilized)
        {
            initilizePositions();
        }



    }

    void initilizePositions()
    {
        isPosInitilized = true;

        if (cityPart.Length > 0)
        {
            initialPos = cityPart[0].transform.localPosition;

            startX = cityPart[0].transform.localPosition.x;
            if (cityPart.Length > 1)
            {
                // With a single segment offSet stays 0, so every placement lands on startX.
                offSet = cityPart[1].transform.localPosition.x - cityPart[0].transform.localPosition.x;
            }
        }
    }

    void Start()
    {
        if (Application.isPlaying)
        {
            ResetCity();
        }
    }







    public void ResetCity()
    {
        if (!isPosInitilized)
        {
            initilizePositions();
        }

        curretnCityPartCount = 0;

        cityPartIndex = 0;




        for (int i = 0; i < cityPart.Length; i++)
        {
            cityPart[i].gameObject.SetActive(false);
        }

        // Places at most two segments. This also skips Place_City entirely when the pool is empty.
        for (int i = 0; i < Mathf.Min(2, cityPart.Length); i++)
        {
            Place_City();
        }
    }


    public void Place_City()
    {
        // Example with startX 0, offSet 50 and three parts: parts 0, 1, 2 go to x 0, 50, 100, then
        // the index wraps and part 0 moves to 150.
        cityPart[cityPartIndex].transform.localPosition = new Vector3(curretnCityPartCount * offSet + startX, initialPos.y, initialPos.z);
        cityPart[cityPartIndex].gameObject.SetActive(true);

        curretnCityPartCount++;
        cityPartIndex++;

        if (cityPartIndex == cityPart.Length)
            cityPartIndex = 0;
    }










}
