/*
 * Jobsite record whose equality and hash depend only on Id, so instances that share an Id compare
 * equal.
 */
using System;
using System.Collections.Generic;

namespace GARRIVAN.Sensor.Models
{
    public class Jobsite
    {
        public Guid Id { get; set; }
        public string Name { get; set; }
        public string Password { get; set; }

        public Jobsite()
        {
            // Id is still empty inside the constructor, so each new jobsite gets a fresh Guid. The
            // public setter lets an object initializer replace it afterwards.
            if (Id == Guid.Empty)
                Id = Guid.NewGuid();
        }

        public override bool Equals(object obj)
        {
            var jobsite = obj as Jobsite;
            return jobsite != null &&
                   Id.Equals(jobsite.Id);
        }

        public override int GetHashCode()
        {
            return 2108858624 + EqualityComparer<Guid>.Default.GetHashCode(Id);
        }
    }
}
