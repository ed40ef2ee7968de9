/*
 * Walks a decorative buyer through the children of a route parent in child order, driving the same
 * Animator parameters and sprite flip as the shop buyer, and destroys it after the last point.
 * BuyerInit must run before the first FixedUpdate, because it fills the point list and sets the
 * first target.
 */
using UnityEngine;
using UnityEngine.UI;

public class MenuBuyer : MonoBehaviour
{
    private int SelectedPath = 0;

    private Vector2 PathVector;
    [SerializeField]
    private float speed;

    private Transform[] paths;

    Animator animator;
    SpriteRenderer spriteRenderer;
    void Start()
    {
        animator = GetComponent<Animator>();
        spriteRenderer = GetComponent<SpriteRenderer>();
        
    }
    private void FixedUpdate()
    {
        //вычисляем вектор к пути

        //узнаем в какую сторону повернуть спрайт
        if (PathVector.x - transform.position.x < 0)
            spriteRenderer.flipX = true;
        else
            spriteRenderer.flipX = false;

        SetAnimatorSetting(PathVector.y - transform.position.y, PathVector.x - transform.position.x, 1);
        transform.position = Vector2.MoveTowards(transform.position, PathVector, speed);

        //если дошли до пути, меняем путь
        if (transform.position.x == PathVector.x && transform.position.y == PathVector.y)
        {
            // The first target is child 0, where the spawner places the buyer, so arrival happens
            // at once and the walk moves on to child 1. With 3 children, reaching child 2 raises
            // the index to 3 and the object is destroyed.
            SelectedPath++;
            if (SelectedPath == paths.Length)
            {
                Destroy(gameObject);
                return;
            }
            ChangePath();
        }
    }

    private void ChangePath()
    {
        PathVector = new Vector2(paths[SelectedPath].position.x, paths[SelectedPath].position.y);
    }

    private void SetAnimatorSetting(float vertical, float horizontal, float magnitude)
    {
        animator.SetFloat("Vertical", vertical);
        animator.SetFloat("Horizontal", horizontal);
        animator.SetFloat("Magnitude", magnitude);
    }

    /// <summary>
    /// Copies the child transforms in order and aims at the point at SelectedPath, which is child 0
    /// on a new buyer.
    /// </summary>
    public void BuyerInit(Transform pathsParent)
    {
        paths = new Transform[pathsParent.childCount];
        for (int i = 0; i < paths.Length; i++)
        {
            paths[i] = pathsParent.GetChild(i).transform;
        }
        ChangePath();
    }
    public void PlayStepSound()
    {
    }
}
