using DG.Tweening;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

public class UITests : EngineTest
{
    static S Tween<S>(S s, float duration, float value, float delay = 0f, Ease ease = Ease.Linear) where S : UI.TweenSettings<float>
    {
        s.durationSeconds = duration; s.value = value; s.delaySeconds = delay; s.ease = ease;
        return s;
    }

    // Job 1: UITweenAnimator plays its tween (a CanvasGroup fade-in through UI.FadeIn) on enable and stops on disable.
    [Fact]
    public void Tween_animator_fades_in_on_enable_over_its_duration_and_stops_on_disable()
    {
        var go = new GameObject("Panel");
        go.SetActive(false);
        var group = go.AddComponent<CanvasGroup>();
        group.alpha = 0f;
        var animator = go.AddComponent<UITweenAnimator>();
        ViewTests.Set(animator, "fadeInSettings", Tween(new UI.FadeInTweenSettings(), 0.5f, 1f));
        go.SetActive(true);
        Frames(15);
        Assert.Equal(0.5f, group.alpha, 3);
        go.SetActive(false);
        Frames(30);
        Assert.Equal(0.5f, group.alpha, 3);
        go.SetActive(true);
        Frames(60);
        Assert.Equal(1f, group.alpha, 3);
    }

    [Fact]
    public void Fade_in_out_runs_in_sequence_with_the_out_delay_and_instant_skips_duration_and_delay()
    {
        var group = Add<CanvasGroup>();
        group.alpha = 0f;
        var settings = new UI.FadeInOutTween
        {
            @in = Tween(new UI.FadeInTweenSettings(), 0.2f, 1f),
            @out = Tween(new UI.FadeOutTweenSettings(), 0.2f, 0f, delay: 0.1f)
        };
        group.FadeInOut(settings, group.gameObject, false);
        Frames(15);
        Assert.Equal(1f, group.alpha, 3);
        Frames(3);
        Assert.Equal(1f, group.alpha, 3);
        Frames(6);
        Assert.Equal(0.5f, group.alpha, 3);
        Frames(10);
        Assert.Equal(0f, group.alpha, 3);

        var image = Add<Image>();
        var color = new UI.ColorTweenSettings { durationSeconds = 5f, delaySeconds = 2f, value = Color.red };
        UI.TweenColor(image, color, image.gameObject, true);
        Frames(1);
        Assert.Equal(Color.red, image.color);
    }

    [Fact]
    public void Curve_blend_follows_the_curve_and_yoyo_loops_come_back()
    {
        float v = 0f;
        var s = Tween(new UI.FloatTweenSettings(), 1f, 10f);
        s.blendType = UI.TweenSettings.BlendType.Curve;
        s.curve = new AnimationCurve(new Keyframe(0f, 0f), new Keyframe(0.5f, 0.9f), new Keyframe(1f, 1f));
        s.loops = 2; s.loopType = LoopType.Yoyo;
        var t = UI.TweenFloat(() => v, x => v = x, s, null, false);
        Frames(30);
        Assert.Equal(10f * s.curve.Evaluate(0.5f), v, 2);
        Frames(90);
        Assert.Equal(0f, v, 2);
        Assert.False(t.IsActive());
    }

    [Fact]
    public void Local_rotate_takes_the_short_way_and_dies_with_its_link()
    {
        var link = new GameObject("Link");
        var target = new GameObject("Arrow").transform;
        target.localEulerAngles = new Vector3(0, 0, 350);
        var s = new UI.Vector3TweenSettings { durationSeconds = 1f, ease = Ease.Linear, value = new Vector3(0, 0, 10) };
        UI.LocalRotate(target, s, link, false);
        Frames(30);
        Assert.Equal(0f, Mathf.DeltaAngle(0f, target.localEulerAngles.z), 2);
        Object.Destroy(link);
        Frames(30);
        Assert.InRange(Mathf.DeltaAngle(0f, target.localEulerAngles.z), 0f, 1f);
    }

    [Fact]
    public void Distortion_hide_kills_the_show_tweens_and_deactivates_at_the_end()
    {
        var ui = Add<DistortionUI>();
        var material = new Material();
        ViewTests.Set(ui, "material", material);
        ViewTests.Set(ui, "fadeTweenSettings", new UI.FadeInOutTween { @in = Tween(new UI.FadeInTweenSettings(), 2f, 1f), @out = Tween(new UI.FadeOutTweenSettings(), 0.5f, 0f) });
        ui.Show();
        Frames(30);
        Assert.Equal(0.25f, material.GetFloat("_Alpha"), 3);
        Assert.Equal(1.44f, material.GetFloat("_Squircle"), 2);
        ui.Hide();
        Frames(15);
        Assert.Equal(0.125f, material.GetFloat("_Alpha"), 3);
        Frames(40);
        Assert.Equal(1000f, material.GetFloat("_Squircle"), 2);
        Assert.Equal(0f, material.GetFloat("_Alpha"));
        Assert.False(ui.gameObject.activeSelf);
    }

    [Fact]
    public void Background_button_effect_fades_per_case_and_a_new_case_cuts_the_running_one()
    {
        var go = new GameObject("TileEffect");
        go.SetActive(false);
        var group = go.AddComponent<CanvasGroup>();
        var effect = go.AddComponent<BackgroundButtonEffectController>();
        ViewTests.Set(effect, "effectCanvasGroup", group);
        ViewTests.Set(effect, "initialFadeInSettings", Tween(new UI.FadeInTweenSettings(), 1f, 1f));
        ViewTests.Set(effect, "fadeInSettings", Tween(new UI.FadeInTweenSettings(), 0.25f, 1f));
        ViewTests.Set(effect, "fadeOutSettings", Tween(new UI.FadeOutTweenSettings(), 0.5f, 0.2f));
        ViewTests.Set(effect, "exitFadeOutSettings", Tween(new UI.FadeOutTweenSettings(), 0f, 0f));
        group.alpha = 1f;
        go.SetActive(true);
        Assert.Equal(0f, group.alpha);
        effect.InitialFadeIn();
        Frames(30);
        Assert.Equal(0.5f, group.alpha, 2);
        effect.FadeOut();
        Frames(60);
        Assert.Equal(0.2f, group.alpha, 3);
        effect.FadeIn();
        Frames(15);
        Assert.Equal(1f, group.alpha, 3);
        effect.ExitFadeOut();
        Frames(1);
        Assert.Equal(0f, group.alpha, 3);
    }

    static Button Tile(string name, float x, float y)
    {
        var b = new GameObject(name, typeof(RectTransform)).AddComponent<Button>();
        ((RectTransform)b.transform).anchoredPosition = new Vector2(x, y);
        return b;
    }

    // Job 3: UiNextSelectable moves the EventSystem's selection by the neighbours' positions.
    [Fact]
    public void Next_selectable_moves_the_selection_up_down_left_and_right()
    {
        var events = Add<EventSystem>();
        Button a = Tile("A", 0, 0), up = Tile("Up", 0, 200), right = Tile("Right", 200, 0), left = Tile("Left", -200, 10);
        var next = new UiNextSelectable();
        events.SetSelectedGameObject(a.gameObject);
        next.FocusNextUp();
        Assert.Same(up.gameObject, events.currentSelectedGameObject);
        next.FocusNextDown();
        Assert.Same(a.gameObject, events.currentSelectedGameObject);
        next.FocusNextRight();
        Assert.Same(right.gameObject, events.currentSelectedGameObject);
        next.FocusNextLeft();
        next.FocusNextLeft();
        Assert.Same(left.gameObject, events.currentSelectedGameObject);
        next.FocusNextLeft(); // nothing further left: the selection stays
        Assert.Same(left.gameObject, events.currentSelectedGameObject);
    }
}
