using UnityEngine;

public class LeaderBoardToggle : MonoBehaviour
{
    public GameObject canvasObject;
    private bool isVisible = false;

    void Update()
    {
        // Check if the Tab key is pressed
        if (Input.GetKeyDown(KeyCode.Tab))
        {
            // Toggle the visibility of the Canvas
            isVisible = !isVisible;
            // isVisible isn't read from the canvas. If the canvas starts active, the first Tab
            // leaves it active.
            canvasObject.SetActive(isVisible);
        }
    }
}
