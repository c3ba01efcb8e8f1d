/*
 * Describes one renumbering step for a segmented tooth: move it from one FDI number to another, or
 * delete it when IsMarkedForDeletion is set. The number setters reject a source equal to the
 * destination unless deletion is already flagged. Only the deletion flag raises PropertyChanged.
 * ToString builds the display text, and CreateChainInstructions produces a run of one-step shifts
 * within a quadrant.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text.Json.Serialization;
using DentalData;

namespace DentalServices.Application;

public record SwitchToothNumberInstruction : INotifyPropertyChanged
{
    private int _sourceToothNumberFdi;

    private int _destinationToothNumber;

    private bool _isMarkedForDeletion = false;

    public int SourceToothNumberFdi
    {
        get => _sourceToothNumberFdi;
        set
        {
            // The check reads the deletion flag as it stands at this moment. An object initializer
            // that marks a deletion therefore assigns the source while the flag is still false and
            // the destination is still 0.
            if (!_isMarkedForDeletion && value == _destinationToothNumber)
            {
                _sourceToothNumberFdi = value;
                throw new ArgumentException("This Value is the same as the DestinationToothNumber. This is not allowed");
            }

            _sourceToothNumberFdi = value;
        }
    }

    public int DestinationToothNumberFdi
    {
        get => _destinationToothNumber;
        set
        {
            if (!_isMarkedForDeletion && value == _sourceToothNumberFdi)
            {
                _destinationToothNumber = value;
                throw new ArgumentException("This Value is the same as the TargetToothNumber. This is not allowed");
            }

            _destinationToothNumber = value;
        }
    }

    /// <summary>
    /// This defines, that the tooth should be deleted instead of being moved.
    /// </summary>
    public bool IsMarkedForDeletion
    {
        get => _isMarkedForDeletion;
        // Only this property goes through SetField, so it is the only one that raises
        // PropertyChanged; assigning the current value again raises nothing.
        set => SetField(ref _isMarkedForDeletion, value);
    }

    public event PropertyChangedEventHandler? PropertyChanged;
    protected virtual void OnPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string? propertyName = null)
    {
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }
    protected bool SetField<T>(ref T field, T value, [System.Runtime.CompilerServices.CallerMemberName] string? propertyName = null)
    {
        if (EqualityComparer<T>.Default.Equals(field, value)) return false;
        field = value;
        OnPropertyChanged(propertyName);
        return true;
    }

    public override string ToString()
    {
        // A deletion shows the source number followed by the translated deleted text;
        // DestinationToothNumberFdi is not used here.
        if(IsMarkedForDeletion)
            return string.Join(" → ", 
                DentalConfig.I18nProvider.GetToothNumberForDisplay(SourceToothNumberFdi),
                DentalConfig.ConfigBase.Translation["DentalServices.ToothMismatch.DeleteTeeth.Result.Deleted"]);
        return string.Join(" → ", 
            DentalConfig.I18nProvider.GetToothNumberForDisplay(SourceToothNumberFdi),
            DentalConfig.I18nProvider.GetToothNumberForDisplay(DestinationToothNumberFdi));
    }

    public static List<SwitchToothNumberInstruction> CreateChainInstructions(int startToothNumber, int endToothNumber)
    {
        var instructions = new List<SwitchToothNumberInstruction>();
        // A reversed range or one spanning two quadrants gives an empty list; equal start and end
        // also give none, because the loop never runs.
        if(startToothNumber > endToothNumber)
            return instructions;
        if(Tooth.GetQuadrant(startToothNumber) != Tooth.GetQuadrant(endToothNumber))
            return instructions;
        // Each step moves tooth i+1 onto i, shifting the run one place toward the start: start 13,
        // end 16 gives 14→13, 15→14, 16→15. Source and destination always differ by one, so the
        // setters never throw.
        for (int i = startToothNumber; i < endToothNumber; i++)
        {
            instructions.Add(
                new SwitchToothNumberInstruction
                {
                    SourceToothNumberFdi = i + 1,
                    DestinationToothNumberFdi = i
                });
        }
        return instructions;
    }
}
