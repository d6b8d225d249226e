/*
 * Tests the injection-time models across their view modes and validation, the TPS and PWM
 * percentage models, and the edit wrapper that takes a snapshot of a model and restores it on
 * cancel. SingleError returns a property's one ValidationError, or null when it has none.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using ALMETO.Core;
using ALMETO.Infrastructure.Models;
using ALMETO.Infrastructure.ViewModels;
using ValidationHelpers;
using Xunit;

namespace ALMETO.Tests
{
    /// <summary>
    /// 001: the injection-time and percentage models, and editing a wrapped model.
    /// </summary>
    public class InfrastructureTests
    {
        private static ValidationError SingleError(INotifyDataErrorInfo model, string propertyName)
        {
            return model.GetErrors(propertyName).Cast<ValidationError>().SingleOrDefault();
        }

        [Fact]
        public void TempoInjecaoIsShownAndSetInEachMode()
        {
            var tempo = new OperableTempoInjecao(10m) { RotationForDutyCicle = 6000 };
            // At 6000 rpm one revolution takes 10 ms and the duty cycle spans 20 ms, so 10 ms
            // reads as 50 % and as a 360 degree window.
            Assert.Equal(10m, tempo.Value);
            Assert.Equal(65m, tempo.Maximo);

            tempo.ViewMode = TempoInjecaoViewModeOptions.DutyCycle;
            Assert.Equal(50m, tempo.Value);
            Assert.Equal(100m, tempo.Maximo);

            tempo.ViewMode = TempoInjecaoViewModeOptions.Window;
            Assert.Equal(360m, tempo.Value);
            Assert.Equal(360m, tempo.Maximo);

            // 180 degrees is half of the 10 ms revolution, 5 ms; 40 % of 20 ms is 8 ms.
            tempo.Value = 180m;
            Assert.Equal(5m, tempo.Tempo);

            tempo.ViewMode = TempoInjecaoViewModeOptions.DutyCycle;
            tempo.Value = 40m;
            Assert.Equal(8m, tempo.Tempo);

            // Dead time, correction and pulses all feed the duty cycle.
            tempo.DeadTime = 2m;
            tempo.PorcentagemCorrecaoMax = 25m;
            tempo.Pulsos = 2;
            // (8 + 2) × 1.25 × 2 pulses is 25 ms of the 20 ms cycle, 125 %; writing 100 % inverts
            // to 20 / 2 / 1.25 − 2 = 6 ms.
            Assert.Equal(125m, tempo.Value);
            tempo.Value = 100m;
            Assert.Equal(6m, tempo.Tempo);
        }

        [Fact]
        public void TempoInjecaoWithoutRotationIsTimeAndAtZeroRpmIsLeftAsItIs()
        {
            var tempo = new OperableTempoInjecao(10m) { ViewMode = TempoInjecaoViewModeOptions.Window };
            // With no rotation set, the window view reads and writes the time itself.
            tempo.Value = 12m;
            Assert.Equal(12m, tempo.Tempo);

            // At 0 rpm the value shows 0 and a write is ignored, so Tempo stays 12.
            tempo.RotationForDutyCicle = 0;
            Assert.Equal(0m, tempo.Value);
            tempo.Value = 50m;
            Assert.Equal(12m, tempo.Tempo);
        }

        [Fact]
        public void TempoInjecaoRangeErrorsAreMirroredOnValue()
        {
            var tempo = new OperableTempoInjecao(10m);
            var raised = new List<string>();
            tempo.ErrorsChanged += (s, e) => raised.Add(e.PropertyName);

            // Above the 65 maximum the error sits on Tempo and is copied to Value, and
            // ErrorsChanged is raised for Value.
            tempo.Tempo = 70m;
            Assert.Equal(ErrorLevel.Error, SingleError(tempo, "Tempo").Level);
            Assert.Equal(ErrorLevel.Error, SingleError(tempo, "Value").Level);
            Assert.Contains("Value", raised);

            // 64.5, below the 65 maximum, is expected as a warning.
            tempo.Tempo = 64.5m;
            Assert.Equal(ErrorLevel.Warning, SingleError(tempo, "Value").Level);

            tempo.Tempo = 10m;
            Assert.False(tempo.HasErrors);
        }

        [Fact]
        public void DutyCycleOver100IsFlaggedOnValueUnlessSwitchedOff()
        {
            // With no rotation set there is no duty cycle to check, so no error appears.
            var tempo = new OperableTempoInjecaoMotor(25m);
            Assert.False(tempo.HasErrors);

            // 25 ms at 6000 rpm is 125 % of the cycle.
            tempo.RotationForDutyCicle = 6000;
            Assert.Equal(ErrorLevel.Error, SingleError(tempo, "Value").Level);

            tempo.ValidatePorcentagem = false;
            Assert.Null(SingleError(tempo, "Value"));

            tempo.ValidatePorcentagem = true;
            // A dead time of -6 leaves 19 of the 20 ms, 95 %, which is a warning rather than an
            // error.
            tempo.DeadTime = -6m;
            Assert.Equal(ErrorLevel.Warning, SingleError(tempo, "Value").Level);
        }

        [Fact]
        public void TpsValueFollowsPorcentagem()
        {
            var tps = new OperableTPS(20m);
            var changed = new List<string>();
            tps.PropertyChanged += (s, e) => changed.Add(e.PropertyName);

            tps.Value = 35.5m;
            Assert.Equal(35.5m, tps.Porcentagem);
            // A Value write lands in Porcentagem, and the notifications come for Porcentagem
            // first, then Value.
            Assert.Equal(new[] { "Porcentagem", "Value" }, changed);
        }

        [Fact]
        public void PwmRoundsAndKeepsAValueOver100Flagged()
        {
            var pwm = new PWM();
            pwm.Value = 49.6m;
            // 49.6 is rounded to the whole percentage 50.
            Assert.Equal(50, pwm.Porcentagem);
            Assert.False(pwm.HasErrors);

            pwm.Value = 120m;
            Assert.Equal(120, pwm.Porcentagem);
            Assert.Equal(ErrorLevel.Error, SingleError(pwm, "Porcentagem").Level);
        }

        [Fact]
        public void EditCancelsBackToTheSnapshotOrCommits()
        {
            var model = new OperableTPS(10m);
            // Passing true starts editing at once, with 10 as the snapshot.
            var editor = new EditableModelViewModel<OperableTPS>(model, true);
            Assert.True(editor.IsInEditMode);

            model.Value = 30m;
            editor.CancelEditCommand.Execute(null);
            Assert.Equal(10m, model.Porcentagem);
            Assert.False(editor.IsInEditMode);

            editor.BeginEdit();
            model.Value = 40m;
            // After EndEdit commits 40, CancelEdit leaves it in place.
            editor.EndEdit();
            editor.CancelEdit();
            Assert.Equal(40m, model.Porcentagem);
        }
    }
}
