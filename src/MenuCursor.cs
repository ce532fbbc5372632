/*
 * Loops a cursor animation, and when an option is selected plays a select animation that slows
 * over a countdown before returning to the loop. Refresh starts a countdown directly, and other
 * menus read timer to know when it ends.
 */
using UnityEngine;
public class MenuCursor : MonoBehaviour
{
    [HideInInspector]
    public bool optionSelected;
    private Animator animator;
    [HideInInspector]
    public float timer;
    void Start()
    {
        animator = GetComponent<Animator>();
        animator.Play("Cursor", -1, 0);
    }
    void Update()
    {
        if (optionSelected && timer <= 0)
        {
            timer = 30;
            animator.Play("Cursor_Select", -1, 0);
        }
        else if (timer > 0)
        {
            // Animation speed falls from 1.45 at timer 30 toward 0.25 near 0.
            animator.speed = 0.25f + (timer * 0.04f);
            timer -= FPMenu.deltaTime;
            if (timer <= 0)
            {
                optionSelected = false;
                animator.Play("Cursor", -1, 0);
                animator.speed = 1;
            }
        }
    }
    public void Refresh(float t = 20)
    {
        optionSelected = true;
        timer = t;
        animator.Play("Cursor_Select", -1, 0);
    }
}
