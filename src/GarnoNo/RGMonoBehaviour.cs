/*
 * Base behaviour that offers lazily cached component accessors and scale-in and scale-out tweens.
 * Each accessor calls GetComponent on first use, keeps the result in its backing field, and reuses
 * it on later calls. ScaleIn and ScaleOut run named iTween scale tweens, and each one stops the
 * other by name before starting, so the two do not run together.
 */
using UnityEngine;
using UnityEngine.UI;

namespace GarnoNo
{
    public class RGMonoBehaviour : MonoBehaviour
    {
        private Rigidbody2D _rigidbody2d;
        protected Rigidbody2D rigidbody2d { get { return _rigidbody2d ?? (_rigidbody2d = GetComponent<Rigidbody2D>()); } }

        private Rigidbody _rigidbody;
        protected Rigidbody rigidbody { get { return _rigidbody ?? (_rigidbody = GetComponent<Rigidbody>()); } }

        private SpriteRenderer _spriteRenderer;
        protected SpriteRenderer spriteRenderer { get { return _spriteRenderer ?? (_spriteRenderer = GetComponent<SpriteRenderer>()); } }

        private MeshRenderer _meshRenderer;
        protected MeshRenderer meshRenderer { get { return _meshRenderer ?? (_meshRenderer = GetComponent<MeshRenderer>()); } }

        private MeshFilter _meshFilter;
        protected MeshFilter meshFilter { get { return _meshFilter ?? (_meshFilter = GetComponent<MeshFilter>()); } }

        private TrailRenderer _trailRenderer;
        protected TrailRenderer trailRenderer { get { return _trailRenderer ?? (_trailRenderer = GetComponent<TrailRenderer>()); } }

        private ParticleSystem _particleSystem;
        protected ParticleSystem particleSystem { get { return _particleSystem ?? (_particleSystem = GetComponent<ParticleSystem>()); } }

        private Animator _animator;
        protected Animator animator { get { return _animator ?? (_animator = GetComponent<Animator>()); } }

        private Image _image;
        protected Image image { get { return _image ?? (_image = GetComponent<Image>()); } }

        private RectTransform _rectTransform;
        public RectTransform rectTransform
        {
            get{return _rectTransform ?? (_rectTransform = GetComponent<RectTransform>());}
        }

        /// <summary>
        /// Ease types for the two tweens; they hold the enum's default value unless a subclass
        /// assigns them.
        /// </summary>
        protected iTween.EaseType scaleInEase;
        protected iTween.EaseType scaleOutEase;

        public void ScaleIn(float time)
        {
           ScaleIn(time, Vector3.one);
        }

        public void ScaleIn(float time, Vector3 scale)
        {
            iTween.StopByName(gameObject, "ScaleOut");
            // The tween name is what lets ScaleOut find and stop this tween.
            iTween.ScaleTo(gameObject, iTween.Hash("name", "ScaleIn", "scale", scale, "time", time, "easetype", scaleInEase));
        }

        public void ScaleOut(float time)
        {
            iTween.StopByName(gameObject, "ScaleIn");
            // Scaling to zero hides the object visually without deactivating it.
            iTween.ScaleTo(gameObject, iTween.Hash("name", "ScaleOut", "scale", Vector3.zero , "time", time, "easetype", scaleOutEase));
        }
    }
}
