using System.Collections;
using UnityEngine;
using Spine.Unity;
/// <summary>
/// Walks back and forth between pointA and pointB, pausing a random time at each end and mirroring
/// the Spine skeleton to face the direction of travel.
/// </summary>
public class SpinePatrol : MonoBehaviour
{
    public float moveSpeed = 10f;        // Скорост на движение
    public Transform pointA;             // Първа точка
    public Transform pointB;             // Втора точка
    public float minDelay = 1f;          // Минимално време на изчакване
    public float maxDelay = 3f;          // Максимално време на изчакване
    public float randomStartDelayMin = 0f; // Минимален случаен начален забавяне
    public float randomStartDelayMax = 2f; // Максимален случаен начален забавяне
    private Vector3 targetPosition;      // Целева позиция
    private SkeletonAnimation skeleton; // Spine скелет

    void Start()
    {
        skeleton = GetComponent<SkeletonAnimation>();
        targetPosition = pointB.position; // Започваме с точка Б

        // Стартираме с произволно начално забавяне
        StartCoroutine(StartWithRandomDelay());
    }

    /// <summary>
    /// The random start delay keeps several patrollers from moving in step. Random.Range for floats
    /// can return either bound.
    /// </summary>
    private IEnumerator StartWithRandomDelay()
    {
        // Изчакваме произволно време между randomStartDelayMin и randomStartDelayMax
        float randomDelay = Random.Range(randomStartDelayMin, randomStartDelayMax);
        yield return new WaitForSeconds(randomDelay);

        // След като се справим с произволното начално забавяне, стартираме основната логика за разходка
        StartCoroutine(MoveToTarget());
    }

    private IEnumerator MoveToTarget()
    {
        // Runs for the object's lifetime. targetPosition is a snapshot of a point's position,
        // taken when the direction changes.
        while (true)
        {
            // Движим се към целта, докато стигнем до нея с малка толерантност
            while (Vector3.Distance(transform.position, targetPosition) > 0.05f)
            {
                // Преместване към целта с глобална скорост, без да я прескачаме
                transform.position = Vector3.MoveTowards(transform.position, targetPosition, moveSpeed * Time.deltaTime);

                // MoveTowards never overshoots, so the object lands exactly on the target and the
                // 0.05 check always ends.
                yield return null;
            }

            // Изчакваме произволно време между minDelay и maxDelay
            float randomDelay = Random.Range(minDelay, maxDelay);  // Пресмятаме случайното забавяне
            yield return new WaitForSeconds(randomDelay);  // Изчакваме произволно времевото забавяне

            // Променяме посоката и завъртаме само скелета
            if (targetPosition == pointA.position)
            {
                targetPosition = pointB.position;  // Изпращаме към точка Б
                // Heading to B gives a positive ScaleX and heading to A a negative one. Abs keeps
                // this true whatever sign ScaleX had before.
                skeleton.Skeleton.ScaleX = Mathf.Abs(skeleton.Skeleton.ScaleX); // Спираме завъртането
            }
            else
            {
                targetPosition = pointA.position;  // Изпращаме към точка А
                skeleton.Skeleton.ScaleX = -Mathf.Abs(skeleton.Skeleton.ScaleX); // Завъртаме скелета
            }
        }
    }
}
