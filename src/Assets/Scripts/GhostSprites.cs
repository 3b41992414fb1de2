/*
 * Each frame it ages and fades existing ghosts, then every spawnInterval seconds spawns a sprite
 * copy if the object has moved since the last check. Ghosts are made children of this object's
 * parent, so they stay where they were spawned as it moves. Each ghost's age sits at the same
 * index in _ghostAges as the ghost in _ghosts. Disabling or destroying the component removes every
 * ghost at once.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Trail effect: while enabled and moving, leaves fading copies of this object's sprite behind it.
/// </summary>
public class GhostSprites : MonoBehaviour
{
    public float spawnInterval = 0.02f;
    public float ghostLifeTime = 0.15f;
    public float startAlpha = 0.5f;

    private SpriteRenderer _spriteRenderer;
    private float _spawnTimer;
    private Vector3 _lastPosition;
    private readonly List<SpriteRenderer> _ghosts = new List<SpriteRenderer>();
    private readonly List<float> _ghostAges = new List<float>();

    void Awake()
    {
        _spriteRenderer = GetComponent<SpriteRenderer>();
        _lastPosition = transform.position;
    }

    void Update()
    {
        // The loop walks backwards so RemoveAt does not skip an entry. A ghost already destroyed
        // elsewhere is simply dropped from both lists.
        for (int i = _ghosts.Count - 1; i >= 0; i--)
        {
            _ghostAges[i] += Time.deltaTime;
            if (_ghosts[i] == null || _ghostAges[i] >= ghostLifeTime)
            {
                if (_ghosts[i] != null)
                {
                    Destroy(_ghosts[i].gameObject);
                }
                _ghosts.RemoveAt(i);
                _ghostAges.RemoveAt(i);
                continue;
            }
            Color color = _ghosts[i].color;
            // The alpha fades linearly from startAlpha to 0. At 0.075 s of a 0.15 s life, alpha is
            // 0.5 × 0.5 = 0.25.
            color.a = startAlpha * (1f - _ghostAges[i] / ghostLifeTime);
            _ghosts[i].color = color;
        }

        _spawnTimer += Time.deltaTime;
        if (_spawnTimer >= spawnInterval)
        {
            _spawnTimer = 0f;
            // Position is only compared at spawn ticks, so an object that has not moved makes no
            // ghosts.
            if (_spriteRenderer != null && transform.position != _lastPosition)
            {
                SpawnGhost();
            }
            _lastPosition = transform.position;
        }
    }

    void OnDisable()
    {
        ClearGhosts();
    }

    void OnDestroy()
    {
        ClearGhosts();
    }

    private void SpawnGhost()
    {
        GameObject ghostObj = new GameObject();
        ghostObj.name = name + " Ghost";
        ghostObj.transform.SetParent(transform.parent, false);
        ghostObj.transform.position = transform.position;
        ghostObj.transform.rotation = transform.rotation;
        ghostObj.transform.localScale = transform.localScale;

        SpriteRenderer ghost = ghostObj.AddComponent<SpriteRenderer>();
        ghost.sprite = _spriteRenderer.sprite;
        // One below the source, so the ghost draws behind it.
        ghost.sortingOrder = _spriteRenderer.sortingOrder - 1;
        Color color = _spriteRenderer.color;
        color.a = startAlpha;
        ghost.color = color;

        _ghosts.Add(ghost);
        _ghostAges.Add(0f);
    }

    private void ClearGhosts()
    {
        foreach (SpriteRenderer ghost in _ghosts)
        {
            if (ghost != null)
            {
                Destroy(ghost.gameObject);
            }
        }
        _ghosts.Clear();
        _ghostAges.Clear();
    }
}
